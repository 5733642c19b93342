/*
 * Downloads a pair of bundle manifests, builds the list of bundles this session needs and fetches
 * them one by one, exposing progress through CurrentBundle, TotalBundle and TotalProgress.
 * LaunchDownloadProcess starts a coroutine that reads loader preferences and runs
 * DownloadAssetBundles_IE, which waits on DownloadManifests_IE, hands the manifests to
 * AssetBundleManager, then builds and walks the list. Failures raise OnWWWError or OnParseError,
 * and IsDone still turns true after an early stop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class AssetBundleBatchDownloader : MonoBehaviour {

    /// <summary>
    /// A '*' makes an entry a pattern that AddBundlePackToList expands against the manifest; names
    /// matching this list are loaded through AssetLoader instead of being queued as plain
    /// downloads.
    /// </summary>
    public static readonly List<string> BundlePack_Static = new List<string>()
	{
		"sounds/bgm",
		"sounds/se/jingle",
		"textures/campaignlogin",
		"textures/cardbgs",
		"textures/cardfgs",
		"textures/cardillustrations/*",
		"textures/cardportraits",
		"textures/characternames",
		"textures/gadgetbgs",
		"textures/gadgetfgs",
		"textures/gadgetillustrations",
		"textures/gadgetportraits",	
	};

	//Bundles related to story and UI
    public static readonly string[] BundlePack_Base = new string[]
	{ 
		"fx/_common",
		"gameplayelements",
		
		"sounds/se/adv",
		"sounds/se/animation",
		"sounds/se/battle",
		
		"textures/areabg",
		"textures/cardbusts",
		"textures/cardframes",
		"textures/chapterbanners",
		"textures/characterportraits",
		"textures/gadgetbusts", 
		"textures/skillbgs", 
		"textures/skillcardcutins", 
		"textures/skillicons", 
		"textures/skillnames",
	};
	
	//Bundles at the start of the tutorial
    public static readonly string[] BundlePack_Tutorial = new string[]
	{
		"fx/_unit",
		"models_characters/1001002",
		"models_characters/3001002",
		
		"battlescenes/stages/101000101",
		"battlescenes/stages/101000102",
		"battlescenes/stages/101000103",
		
		"battlescenes/stages/101000201",
		"battlescenes/stages/101000202",
		
		"battlescenes/stages/101000301",
		"battlescenes/stages/101000302",
		
		"adv/_bg",
		"adv/_characters",
		"adv/_common",
		
		"adv/ss001",
		"adv/ss002",
		"adv/ss003",
		"adv/ss004",
		
		"uianimations/gacha",
	};
	
	//Bundles loaded when the tutorial is finished
	public static readonly string[] BundlePack_PostTutorial = new string[]
	{
	};
	
	public static bool IsStaticBundle(string bundleName)
	{
		bool isStatic = false; 
		
		for (int i = 0; i < BundlePack_Static.Count; i++)
		{
			if (BundlePack_Static[i].Contains("*"))
			{
				string pattern = System.Text.RegularExpressions.Regex.Escape(BundlePack_Static[i]);
				pattern = pattern.Replace( "\\*", ".*?" );
				
				bool isMatched = System.Text.RegularExpressions.Regex.IsMatch(bundleName, pattern);
				if (isMatched)
				{
					isStatic = true;
					break;
				}
			}
			else if (BundlePack_Static[i].CompareTo(bundleName) == 0)
			{
				isStatic = true;
				break;
			}
		}
		
		return(isStatic);
	}

	public int CurrentBundle {get; private set;}
	public int TotalBundle {get; private set;}
	public bool IsDone {get; private set;}
	/// <summary>
	/// Fraction of the list reached so far, e.g. 3 of 12 gives 0.25; with zero bundles, including
	/// before any run, it reports 1. CurrentBundle is raised before each bundle is fetched, so the
	/// bundle still in progress is already counted.
	/// </summary>
	public float TotalProgress
	{
		get
		{
			if (TotalBundle > 0)
			{
				float result = 1.0f * (float) CurrentBundle / (float) TotalBundle;
				return(result);
			}
			
			return(1.0f);
		}
	}
	public WWW CurrentBundleWWWRequest {get; private set;}
	
	public event System.Action<string> OnWWWError;
	public event System.Action<string> OnParseError;
	
	/// <summary>
	/// Filled by DownloadManifests_IE; a null bundleManifest afterwards ends the run with
	/// OnParseError.
	/// </summary>
	AssetBundleManifest bundleManifest = null;
	AssetBundleManifest bundleManifestUncrypted = null;
		
	public void LaunchDownloadProcess()
	{
		StartCoroutine(LaunchDownloadProcess_IE());
	}
		
	IEnumerator LaunchDownloadProcess_IE()
	{
		IsDone = false;
		AssetLoader.InitValuesFromPreferences();
		
		yield return StartCoroutine( DownloadAssetBundles_IE() );
		
		IsDone = true;
	}
	
	void ErrorInWWW(string errorMessage)
	{
		if (OnWWWError != null)
		{
			OnWWWError(errorMessage);
		}
	}
	
	/// <summary>
	/// Builds "models_characters/" plus the character's default_model_id, lowercased, e.g. model
	/// 1001002 gives "models_characters/1001002"; an unknown character ID yields an empty string,
	/// which callers skip.
	/// </summary>
	string getBundleListForCharacterID(int characterID)
	{
		string bundleList = string.Empty;
		
		Models.MasterData_Character characterMasterData = MonoSingleton<WebModelData>.GetInstance.MasterData.Characters.GetCharacterForCharacterID(characterID);
		if (characterMasterData != null)
		{
			bundleList = string.Format("{0}{1}", "Models_Characters/", characterMasterData.default_model_id).ToLowerInvariant();
		}
		return(bundleList);
	}
	
	/// <summary>
	/// Appends lowercased names, skipping null or empty entries and names already listed. Wildcard
	/// entries are put in URL form, matched against every bundle in AssetBundleManager.Manifest and
	/// converted back to bundle names, so one entry can add many bundles or none.
	/// </summary>
	void AddBundlePackToList(List<string> bundles, string[] bundlePack)
	{
		if (bundles != null && bundlePack != null)
		{
			for (int i = 0; i < bundlePack.Length; i++)
			{
				if (string.IsNullOrEmpty(bundlePack[i]))
				{
					continue;
				}

				string lowerCaseBundleName = bundlePack[i].ToLowerInvariant();
				if (lowerCaseBundleName.Contains("*"))
				{
					string pattern = AssetBundleDownloader.GetURLBundleName(lowerCaseBundleName);
					pattern = System.Text.RegularExpressions.Regex.Escape(pattern);
					pattern = pattern.Replace( "\\*", ".*?" );
					
					string[] loadedAssetBundleURLs = AssetBundleManager.Manifest.GetAllAssetBundles();
					foreach (var loadedAssetBundleURL in loadedAssetBundleURLs) 
					{
						bool isMatched = System.Text.RegularExpressions.Regex.IsMatch(loadedAssetBundleURL, pattern);
						if (isMatched)
						{
							lowerCaseBundleName = AssetBundleDownloader.GetBundleNameFromURLName(loadedAssetBundleURL);
							if (!bundles.Contains(lowerCaseBundleName))
							{
								bundles.Add(lowerCaseBundleName.ToLowerInvariant());
							}
						}
					}
				}
				else if (!bundles.Contains(lowerCaseBundleName))
				{
					bundles.Add(bundlePack[i].ToLowerInvariant());
				}
			}
		}
	}
	
	/// <summary>
	/// The order here is the download order: static pack, base pack, then the tutorial pack until
	/// TutorialManager reports the tutorial finished (the post-tutorial pack after), then models
	/// for every lesson teacher when lesson master data is loaded, and last the characters in the
	/// user's lessons.
	/// </summary>
	List<string> generateBundleList()
	{
		List<string> bundlesToLoad = new List<string>();
		
		//Add static bundles
		AddBundlePackToList(bundlesToLoad, BundlePack_Static.ToArray());
		
		//Add base bundle pack
		AddBundlePackToList(bundlesToLoad, BundlePack_Base);
		
		//Add bundle pack depending on whether the tutorial is finished or not
		if (!SimpleSingleton<TutorialManager>.GetInstance.IsFinished)
		{
			AddBundlePackToList(bundlesToLoad, BundlePack_Tutorial);
		}
		else
		{
			AddBundlePackToList(bundlesToLoad, BundlePack_PostTutorial);
		}
		
		//Add character model bundles for the teachers of the lessons in master data
		if (MonoSingleton<WebModelData>.GetInstance.MasterData.Lessons.IsLoaded)
		{
			for (int i = 0; i < MonoSingleton<WebModelData>.GetInstance.MasterData.Lessons.Lessons.Count; i++)
			{
				if (MonoSingleton<WebModelData>.GetInstance.MasterData.Lessons.Lessons[i] != null)
				{
					int teacher_id = MonoSingleton<WebModelData>.GetInstance.MasterData.Lessons.Lessons[i].teacher_id;
					string bundleURL = getBundleListForCharacterID(teacher_id);
					if (!string.IsNullOrEmpty(bundleURL))
					{
						bundlesToLoad.Add(bundleURL);
					}
				}
			}
		}
		
		//Add character bundles depending on the characters user owns
		for(int i = 0; i < MonoSingleton<WebModelData>.GetInstance.UserInfos.lesson.Count; i++)
		{
			int user_character_id = MonoSingleton<WebModelData>.GetInstance.UserInfos.lesson[i].user_character_id;
			string bundleURL = getBundleListForCharacterID(user_character_id);
			if (!string.IsNullOrEmpty(bundleURL))
			{
				bundlesToLoad.Add(bundleURL);
			}
		}
			
		return(bundlesToLoad);
	}
	
	/// <summary>
	/// Both fields are cleared first so any early exit shows up to the caller as null.
	/// </summary>
	IEnumerator DownloadManifests_IE(string assetBundleManifestURL)
	{
		bundleManifest = null;
		bundleManifestUncrypted = null;
		
		//Download encrypted manifest
		WWW manifestDL = new WWW(assetBundleManifestURL);
		yield return manifestDL;
		
		if (!string.IsNullOrEmpty(manifestDL.error))
		{
			ErrorInWWW(manifestDL.error);
			yield break;
		}
		
		//Download uncrypted manifest
		string uncryptedManifestURL = assetBundleManifestURL + "_uncrypted";
		WWW manifestUncryptedDL = new WWW(uncryptedManifestURL);
		yield return manifestUncryptedDL;
		
		if (!string.IsNullOrEmpty(manifestUncryptedDL.error))
		{
			ErrorInWWW(manifestUncryptedDL.error);
			yield break;
		}
		
		//Manifest loading
		
		AssetBundle manifestBundle = null;
		manifestBundle = manifestDL.assetBundle;
		
		// A response that is not a bundle ends here silently with bundleManifest null, which
		// DownloadAssetBundles_IE turns into OnParseError.
		if (manifestBundle == null)
		{
			yield break;
		}
			
		bundleManifest = manifestBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");	
		// Unload(false) frees the bundle but keeps the loaded manifest object usable.
		manifestBundle.Unload(false);
		
		//Uncrypted manifest loading
		
		AssetBundle manifestUncryptedBundle = null;
		manifestUncryptedBundle = manifestUncryptedDL.assetBundle;
		
		// If only this one fails, bundleManifest stays set and the run goes on with
		// bundleManifestUncrypted null.
		if (manifestUncryptedBundle == null)
		{
			yield break;
		}
			
		bundleManifestUncrypted = manifestUncryptedBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");	
		manifestUncryptedBundle.Unload(false);
	}
	
	IEnumerator DownloadAssetBundles_IE()
	{
		if (!AssetBundleSettings.UseAssetBundles)
		{
			yield break;
		}
		
		// The manifest bundle is fetched from the base bundle URL with the platform folder name
		// appended.
		string bundleListFile = AssetBundleSettings.GetAssetBundleURL() + AssetBundleManager.GetCurrentPlatformFolderName();
		yield return StartCoroutine( DownloadManifests_IE(bundleListFile) );
		
		if (bundleManifest == null)
		{
			if (OnParseError != null)
			{
				OnParseError("Couldn't find manifest at : " + bundleListFile);
			}
			
			yield break;
		}
		
		//Set loaded bundle manifest
		AssetBundleManager.SetAssetManifest(bundleManifest, bundleManifestUncrypted);
		
		//Generate bundle list
		List<string> assetBundles = generateBundleList();
		
		CurrentBundle = 0;
		TotalBundle = assetBundles.Count;
		
		// Static bundles go through AssetLoader and are awaited as an operation; others are queued
		// on AssetBundleManager and the loop polls once a frame until
		// AssetBundleDownloader.downloadingWWWs is empty, which waits for every in-flight
		// download, not just this one. UnloadNonStaticBundles runs after each bundle on either
		// path.
		for (int i = 0; i < assetBundles.Count; i++)
		{
			string assetBundleToDL = assetBundles[i].ToLowerInvariant();
			
			CurrentBundle = CurrentBundle + 1;
			
			if (IsStaticBundle(assetBundleToDL))
			{
				AssetBundleLoadBundleOperation operation = AssetLoader.LoadBundleAsync( assetBundleToDL );
				yield return operation;
				
				AssetBundleManager.UnloadNonStaticBundles();
			}
			else
			{
				AssetBundleManager.DownloadAssetBundle(assetBundleToDL);
				
				while (AssetBundleDownloader.downloadingWWWs.Count > 0)
				{
					yield return null;
				}
				
				AssetBundleManager.UnloadNonStaticBundles();
			}
		}
	}
}
