/*
 * Holds every master table of one version and fills them from a single JSON object. The load
 * coroutine, run on WebModelData, first tries the stored copy in persistentDataPath. If that file
 * is missing or will not decode, it downloads the file, tracking Progress each frame. It then
 * stores the text and hands the decoded object to LoadData, which gives each table its array by
 * key. IsLoaded and MasterVersion are set together only after the tables are filled, so the early
 * return on a second call only fires for a version that fully loaded. A failed load leaves
 * IsLoaded false.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace Models
{
	/// <summary>
	/// The master data of one version. The master file is a JSON object holding one array of row
	/// objects per table, under the table's property name here ("Cards", "Gadgets", "Configs"...);
	/// other keys are ignored. A downloaded file is kept as master_&lt;version&gt;.json in
	/// persistentDataPath and read from there next time
	/// </summary>
	public class MasterDataContainer
	{
		/// <summary>
		/// IsLoaded is true only after a load through the coroutine finishes. A direct LoadData
		/// call fills the tables but changes neither this nor MasterVersion.
		/// </summary>
		public bool IsLoaded { get; private set; }
		public int MasterVersion { get; private set; }

		/// <summary>
		/// Download progress of the running load, 0 to 1
		/// </summary>
		public float Progress { get; private set; }

		public MasterData_Cards Cards { get; private set; }
		public MasterData_Gadgets Gadgets { get; private set; }
		public MasterData_Characters Characters { get; private set; }
		public MasterData_Items Items { get; private set; }
		public MasterData_Stones Stones { get; private set; }
		public MasterData_UserLevels UserLevels { get; private set; }
		public MasterData_Configs Configs { get; private set; }
		public MasterData_Challenges Challenges { get; private set; }
		public MasterData_Lessons Lessons { get; private set; }
		public MasterData_Tickets Tickets { get; private set; }
		public MasterData_Quests Quests { get; private set; }
		public MasterData_Tips Tips { get; private set; }
		public MasterData_CardLevels CardLevels { get; private set; }
		public MasterData_CardEvolutions CardEvolutions { get; private set; }
		public MasterData_GadgetEvolutions GadgetEvolutions { get; private set; }
		public MasterData_PassiveSkills PassiveSkills { get; private set; }
		public MasterData_ActiveSkills ActiveSkills { get; private set; }
		public MasterData_Advs Advs { get; private set; }
		public MasterData_LoginBonuses LoginBonuses { get; private set; }
		public MasterData_Quest_Missions QuestMissions { get; private set; }
		public MasterData_Quest_Campaigns QuestCampaigns { get; private set; }
		public MasterData_Shops Shops { get; private set; }
		public MasterData_ShopObjects ShopObjects { get; private set; }
		public MasterData_Gachas Gachas { get; private set; }
		public MasterData_GachaPrices GachaPrices { get; private set; }
		public MasterData_GachaBonuses GachaBonuses { get; private set; }
		public MasterData_GachaEffects GachaEffects { get; private set; }
		public MasterData_Periods Periods { get; private set; }
		public MasterData_ChallengeRewards ChallengeRewards { get; private set; }
		public MasterData_Achievements Achievements { get; private set; }
		public MasterData_Achievement_Conjunctions Achievement_Conjunctions { get; private set; }
		public MasterData_PurchaseItems PurchaseItems { get; private set; }
		public MasterData_Areas Areas { get; private set; }
		public MasterData_Chapters Chapters { get; private set; }
		public MasterData_Quest_SubMissions QuestSubMissions { get; private set; }
		public MasterData_LessonTimes LessonTimes { get; private set; }
		public MasterData_CharacterLevels CharacterLevels { get; private set; }
		public MasterData_MapGroups MapGroups { get; private set; }
		public MasterData_Enemies Enemies { get; private set; }
		public MasterData_QuestDrops QuestDrops { get; private set; }

		/// <summary>
		/// Every table exists from construction, so lookups made before any load see empty tables
		/// rather than null.
		/// </summary>
		public MasterDataContainer()
		{
			Cards = new MasterData_Cards();
			Gadgets = new MasterData_Gadgets();
			Characters = new MasterData_Characters();
			Items = new MasterData_Items();
			Stones = new MasterData_Stones();
			UserLevels = new MasterData_UserLevels();
			Configs = new MasterData_Configs();
			Challenges = new MasterData_Challenges();
			Lessons = new MasterData_Lessons();
			Tickets = new MasterData_Tickets();
			Quests = new MasterData_Quests();
			Tips = new MasterData_Tips();
			CardLevels = new MasterData_CardLevels();
			CardEvolutions = new MasterData_CardEvolutions();
			GadgetEvolutions = new MasterData_GadgetEvolutions();
			PassiveSkills = new MasterData_PassiveSkills();
			ActiveSkills = new MasterData_ActiveSkills();
			Advs = new MasterData_Advs();
			LoginBonuses = new MasterData_LoginBonuses();
			QuestMissions = new MasterData_Quest_Missions();
			QuestCampaigns = new MasterData_Quest_Campaigns();
			Shops = new MasterData_Shops();
			ShopObjects = new MasterData_ShopObjects();
			Gachas = new MasterData_Gachas();
			GachaPrices = new MasterData_GachaPrices();
			GachaBonuses = new MasterData_GachaBonuses();
			GachaEffects = new MasterData_GachaEffects();
			Periods = new MasterData_Periods();
			ChallengeRewards = new MasterData_ChallengeRewards();
			Achievements = new MasterData_Achievements();
			Achievement_Conjunctions = new MasterData_Achievement_Conjunctions();
			PurchaseItems = new MasterData_PurchaseItems();
			Areas = new MasterData_Areas();
			Chapters = new MasterData_Chapters();
			QuestSubMissions = new MasterData_Quest_SubMissions();
			LessonTimes = new MasterData_LessonTimes();
			CharacterLevels = new MasterData_CharacterLevels();
			MapGroups = new MasterData_MapGroups();
			Enemies = new MasterData_Enemies();
			QuestDrops = new MasterData_QuestDrops();
		}

		/// <summary>
		/// Where the master file of that version is kept on the device
		/// </summary>
		public static string GetStoredMasterPath(int version)
		{
			// For version 12 this gives persistentDataPath/master_12.json, one file per version,
			// so stored copies of older versions are left beside it.
			return Path.Combine(Application.persistentDataPath, "master_" + version + ".json");
		}

		/// <summary>
		/// Loads the master data of that version from the stored copy, else downloads it from
		/// GameConfig.MasterDataURL + version + ".json" and stores it. Runs on WebModelData. On a
		/// download error, IsLoaded stays false
		/// </summary>
		public Coroutine LoadOrDownloadMaster(int version)
		{
			// The returned Coroutine lets a caller yield until the load ends. The result must then
			// be read from IsLoaded, since a failed load ends the coroutine the same way.
			return MonoSingleton<WebModelData>.GetInstance.StartCoroutine(LoadOrDownloadMaster_IE(version));
		}

		IEnumerator LoadOrDownloadMaster_IE(int version)
		{
			// Already in memory: nothing to read or download.
			if (IsLoaded && MasterVersion == version)
			{
				Progress = 1f;
				yield break;
			}

			// Cleared before any reading. During the load, and after a failed one, the tables
			// still hold the previous version's rows while IsLoaded reports false and
			// MasterVersion keeps the old number.
			IsLoaded = false;
			Progress = 0f;

			string path = GetStoredMasterPath(version);
			Hashtable data = null;

			if (File.Exists(path))
			{
				data = HTTP.JsonSerializer.Decode<Hashtable>(File.ReadAllText(path));
				if (data == null)
				{
					// A stored copy that does not decode is dropped and downloaded again.
					Debug.LogWarning("Stored master data is not readable, downloading it again: " + path);
					File.Delete(path);
				}
			}

			// Null here means either no stored file or one that did not decode and was deleted;
			// both cases fall through to the download.
			if (data == null)
			{
				string url = GameConfig.MasterDataURL + version + ".json";
				using (WWW www = new WWW(url))
				{
					// Polls once per frame. yield return null resumes on the next frame, so
					// Progress moves while the request runs.
					while (!www.isDone)
					{
						Progress = www.progress;
						yield return null;
					}
					// Read once more after isDone, so the last value is not left at the one from
					// the frame before completion.
					Progress = www.progress;

					// The coroutine stops without touching the tables or MasterVersion. IsLoaded
					// stays false and Progress keeps the last value it reached.
					if (!string.IsNullOrEmpty(www.error))
					{
						Debug.LogError("Master data download failed (" + url + "): " + www.error);
						yield break;
					}

					// The file must be a JSON object at its top level. An array or a bare value
					// does not decode to a Hashtable and is rejected below.
					data = HTTP.JsonSerializer.Decode<Hashtable>(www.text);
					if (data == null)
					{
						Debug.LogError("Master data is not a JSON object: " + url);
						yield break;
					}

					// Stored only once it decodes, so a broken download is not kept.
					try
					{
						// Creates the folder when it is missing and does nothing when it already
						// exists.
						Directory.CreateDirectory(Path.GetDirectoryName(path));
						// The raw downloaded text is written, so the next launch decodes the very
						// same bytes through the File.Exists branch.
						File.WriteAllText(path, www.text);
					}
					catch (Exception e)
					{
						// A failed write does not stop the load. The data decoded in memory is
						// still used, and the next launch downloads the file again.
						Debug.LogWarning("Master data could not be stored: " + e.Message);
					}
				}
			}

			LoadData(data);

			// Set only after every table is filled, so the check at the top of the coroutine
			// matches only a complete load.
			MasterVersion = version;
			IsLoaded = true;
			Progress = 1f;
		}

		/// <summary>
		/// Fills every table from the master file's object; a table whose key is missing is left
		/// empty and not loaded
		/// </summary>
		public void LoadData(Hashtable data)
		{
			// Each key is a string literal matched exactly against the file's keys. Renaming a
			// property does not change the key it reads. Every call replaces the table's rows, so
			// data from an earlier version never mixes with this one.
			Cards.LoadData(GetTable(data, "Cards"));
			Gadgets.LoadData(GetTable(data, "Gadgets"));
			Characters.LoadData(GetTable(data, "Characters"));
			Items.LoadData(GetTable(data, "Items"));
			Stones.LoadData(GetTable(data, "Stones"));
			UserLevels.LoadData(GetTable(data, "UserLevels"));
			Configs.LoadData(GetTable(data, "Configs"));
			Challenges.LoadData(GetTable(data, "Challenges"));
			Lessons.LoadData(GetTable(data, "Lessons"));
			Tickets.LoadData(GetTable(data, "Tickets"));
			Quests.LoadData(GetTable(data, "Quests"));
			Tips.LoadData(GetTable(data, "Tips"));
			CardLevels.LoadData(GetTable(data, "CardLevels"));
			CardEvolutions.LoadData(GetTable(data, "CardEvolutions"));
			GadgetEvolutions.LoadData(GetTable(data, "GadgetEvolutions"));
			PassiveSkills.LoadData(GetTable(data, "PassiveSkills"));
			ActiveSkills.LoadData(GetTable(data, "ActiveSkills"));
			Advs.LoadData(GetTable(data, "Advs"));
			LoginBonuses.LoadData(GetTable(data, "LoginBonuses"));
			QuestMissions.LoadData(GetTable(data, "QuestMissions"));
			QuestCampaigns.LoadData(GetTable(data, "QuestCampaigns"));
			Shops.LoadData(GetTable(data, "Shops"));
			ShopObjects.LoadData(GetTable(data, "ShopObjects"));
			Gachas.LoadData(GetTable(data, "Gachas"));
			GachaPrices.LoadData(GetTable(data, "GachaPrices"));
			GachaBonuses.LoadData(GetTable(data, "GachaBonuses"));
			GachaEffects.LoadData(GetTable(data, "GachaEffects"));
			Periods.LoadData(GetTable(data, "Periods"));
			ChallengeRewards.LoadData(GetTable(data, "ChallengeRewards"));
			Achievements.LoadData(GetTable(data, "Achievements"));
			Achievement_Conjunctions.LoadData(GetTable(data, "Achievement_Conjunctions"));
			PurchaseItems.LoadData(GetTable(data, "PurchaseItems"));
			Areas.LoadData(GetTable(data, "Areas"));
			Chapters.LoadData(GetTable(data, "Chapters"));
			QuestSubMissions.LoadData(GetTable(data, "QuestSubMissions"));
			LessonTimes.LoadData(GetTable(data, "LessonTimes"));
			CharacterLevels.LoadData(GetTable(data, "CharacterLevels"));
			MapGroups.LoadData(GetTable(data, "MapGroups"));
			Enemies.LoadData(GetTable(data, "Enemies"));
			QuestDrops.LoadData(GetTable(data, "QuestDrops"));
		}

		/// <summary>
		/// Gives null when there is no data, when the key is missing, or when the value is not an
		/// array. For example, a "Cards" key holding an object makes Cards empty and not loaded.
		/// </summary>
		static ArrayList GetTable(Hashtable data, string key)
		{
			if (data == null || !data.ContainsKey(key))
			{
				return null;
			}
			return data[key] as ArrayList;
		}
	}
}
