// Stand-in for the game server: the master data file (data/master.json) with its tables and new-user template.
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class MasterData
	{
		public const string FileName = "master.json";

		readonly JsonObject root;

		MasterData(JsonObject root)
		{
			this.root = root;
		}

		/// <summary>Reads data/master.json beside this assembly.</summary>
		public static MasterData Load()
		{
			string folder = Path.GetDirectoryName(typeof(MasterData).Assembly.Location);
			string path = Path.Combine(folder, "data", FileName);
			var data = new MasterData((JsonObject)JsonNode.Parse(File.ReadAllText(path)));
			data.Check();
			return data;
		}

		/// <summary>Every master id that a row or the new-user template names must exist.</summary>
		void Check()
		{
			CheckRefs(Table("Cards"), "character_id", "Characters", "character_id");
			CheckRefs(Table("Lessons"), "teacher_id", "Characters", "character_id");
			JsonObject user = NewUser;
			CheckRefs(Json.GetArray(user, "character"), "character_id", "Characters", "character_id");
			CheckRefs(Json.GetArray(user, "card"), "card_id", "Cards", "card_id");
			CheckRefs(Json.GetArray(user, "gadget"), "gadget_id", "Gadgets", "gadget_id");
			CheckRefs(Json.GetArray(user, "item"), "id", "Items", "item_id");
			CheckRefs(Json.GetArray(user, "stone"), "id", "Stones", "stone_id");
			if (Row("UserLevels", "level", Json.GetInt(user, "level", 1)) == null)
			{
				throw new InvalidDataException(FileName + ": no UserLevels row for new_user's level");
			}
		}

		void CheckRefs(JsonArray rows, string key, string table, string tableKey)
		{
			foreach (JsonNode row in rows)
			{
				long id = Json.GetLong(row as JsonObject, key, -1);
				if (Row(table, tableKey, id) == null)
				{
					throw new InvalidDataException(FileName + ": " + key + " " + id + " is not in " + table);
				}
			}
		}

		/// <summary>The "version" of the file.</summary>
		public int Version
		{
			get { return Json.GetInt(root, "version"); }
		}

		/// <summary>The template a new user's state is made from.</summary>
		public JsonObject NewUser
		{
			get { return Json.GetObject(root, "new_user"); }
		}

		/// <summary>A table's rows (an empty array for an unknown table).</summary>
		public JsonArray Table(string name)
		{
			return Json.GetArray(root, name);
		}

		/// <summary>The row of a table whose member key equals id, or null.</summary>
		public JsonObject Row(string table, string key, long id)
		{
			foreach (JsonNode row in Table(table))
			{
				JsonObject obj = row as JsonObject;
				if (obj != null && Json.GetLong(obj, key, -1) == id)
				{
					return obj;
				}
			}
			return null;
		}

		/// <summary>The file's content as served, "version" set to the version the server answers with.</summary>
		public string ToJson(int version)
		{
			JsonObject copy = (JsonObject)root.DeepClone();
			copy["version"] = version;
			return copy.ToJsonString();
		}
	}
}
