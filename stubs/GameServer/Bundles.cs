// Stand-in for the game server: the asset bundle files (data/bundles.json), made once at start as the
// engine stand-in reads bundles (JSON documents, see stubs/UnityEngine/AssetBundles/AssetBundle.cs).
// Under "{asset}{platform}/{version}/" it serves:
// - "{platform}": the encrypted bundles' manifest, a bundle holding "AssetBundleManifest" that lists
//   each bundle as "a+b.u3dcrypt" with the hash of that file (no dependencies);
// - "{platform}_uncrypted": the real bundles' manifest, "a+b.u3d" with the hash of the real bundle
//   and its dependencies (also as "x+y.u3d");
// - "a+b.u3dcrypt" (bundle "a/b"): a bundle named so, holding one TextAsset whose bytes are the real
//   bundle (named "a+b.u3d", holding blank assets by name and type) encrypted as AesEncryptor
//   (src/AesEncryptor.cs) decrypts: AES-128-CBC, PKCS7, the 16-byte IV first, then the cipher text.
// In an asset's description, an object {"template": "Name", ...} stands for a copy of the file's
// "templates" entry of that name (the model data that several models share), with the object's
// other members merged into it (objects member by member).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServer
{
	public class Bundles
	{
		public const string FileName = "bundles.json";
		public const string CryptExtension = ".u3dcrypt";
		public const string PlainExtension = ".u3d";
		public const string UncryptedManifestSuffix = "_uncrypted";

		/// <summary>The same key as src/AesEncryptor.cs: this project's own, not the game's.</summary>
		const string BundleKey = "StandInBundleKey";

		class Bundle
		{
			public readonly JsonObject Assets = new JsonObject();
			public readonly List<string> Deps = new List<string>();
			public string Hash;
			public string CryptFile;
			public string CryptHash;
		}

		readonly SortedDictionary<string, Bundle> bundles = new SortedDictionary<string, Bundle>(StringComparer.Ordinal);
		JsonObject templates = new JsonObject();

		Bundles()
		{
		}

		/// <summary>Reads data/bundles.json beside this assembly and makes every bundle file.</summary>
		public static Bundles Load(MasterData master)
		{
			string folder = Path.GetDirectoryName(typeof(Bundles).Assembly.Location);
			var root = (JsonObject)JsonNode.Parse(System.IO.File.ReadAllText(Path.Combine(folder, "data", FileName)));
			var data = new Bundles();
			data.templates = Json.GetObject(root, "templates");
			foreach (KeyValuePair<string, JsonNode> pair in Json.GetObject(root, "bundles"))
			{
				data.Add(pair.Key, pair.Value as JsonObject, null);
			}
			foreach (JsonNode node in Json.GetArray(root, "from_master"))
			{
				var template = node as JsonObject;
				// "key" names a column, or several, whose values stand for {0}, {1}...
				string[] keys = template["key"] is JsonArray list
					? list.Select(key => key.GetValue<string>()).ToArray()
					: new[] { Json.GetString(template, "key") };
				var seen = new HashSet<string>();
				foreach (JsonNode row in master.Table(Json.GetString(template, "table")))
				{
					long[] values = keys.Select(key => Json.GetLong(row as JsonObject, key, -1)).ToArray();
					if (values.All(value => value >= 0) && seen.Add(string.Join(",", values)))
					{
						data.Add(Json.GetString(template, "bundle"), template, values);
					}
				}
			}
			data.Make();
			return data;
		}

		/// <summary>Adds the assets and dependencies of entry to the bundle, {0}, {1}... standing for values ({1:00}: two digits at least).</summary>
		void Add(string name, JsonObject entry, long[] values)
		{
			Func<string, string> fill = text => values == null
				? text
				: Regex.Replace(text, @"\{(\d)(?::(0+))?\}", match => values[int.Parse(match.Groups[1].Value)].ToString(match.Groups[2].Value));
			name = fill(name).ToLowerInvariant();
			Bundle bundle;
			if (!bundles.TryGetValue(name, out bundle))
			{
				bundle = new Bundle();
				bundles[name] = bundle;
			}
			foreach (KeyValuePair<string, JsonNode> asset in Json.GetObject(entry, "assets"))
			{
				JsonNode description = asset.Value is JsonObject
					? JsonNode.Parse(fill(asset.Value.ToJsonString()))
					: new JsonObject { ["type"] = asset.Value.GetValue<string>() };
				bundle.Assets[fill(asset.Key)] = Expand(description);
			}
			foreach (JsonNode dep in Json.GetArray(entry, "deps"))
			{
				string depName = fill(dep.GetValue<string>()).ToLowerInvariant();
				if (!bundle.Deps.Contains(depName))
				{
					bundle.Deps.Add(depName);
				}
			}
		}

		/// <summary>The description with each {"template": "Name", ...} in it replaced by a copy of that template, merged with the rest.</summary>
		JsonNode Expand(JsonNode node)
		{
			var obj = node as JsonObject;
			if (obj != null && obj.ContainsKey("template"))
			{
				var copy = (JsonObject)Expand(Json.Clone(templates[obj["template"].GetValue<string>()]));
				foreach (KeyValuePair<string, JsonNode> pair in obj.Where(pair => pair.Key != "template").ToList())
				{
					Merge(copy, pair.Key, Expand(Json.Clone(pair.Value)));
				}
				return copy;
			}
			if (obj != null)
			{
				foreach (string key in obj.Select(pair => pair.Key).ToList())
				{
					JsonNode expanded = obj[key] == null ? null : Expand(obj[key]);
					if (expanded != obj[key])
					{
						obj[key] = expanded;
					}
				}
			}
			var array = node as JsonArray;
			if (array != null)
			{
				for (int i = 0; i < array.Count; i++)
				{
					JsonNode expanded = array[i] == null ? null : Expand(array[i]);
					if (expanded != array[i])
					{
						array[i] = expanded;
					}
				}
			}
			return node;
		}

		/// <summary>Sets target[key] to value, or, where both are objects, merges value's members into it.</summary>
		static void Merge(JsonObject target, string key, JsonNode value)
		{
			if (target[key] is JsonObject && value is JsonObject)
			{
				foreach (KeyValuePair<string, JsonNode> pair in ((JsonObject)value).ToList())
				{
					Merge((JsonObject)target[key], pair.Key, Json.Clone(pair.Value));
				}
				return;
			}
			target[key] = value;
		}

		/// <summary>Makes each bundle's two files and their hashes; every dependency must be a bundle.</summary>
		void Make()
		{
			foreach (KeyValuePair<string, Bundle> pair in bundles)
			{
				foreach (string dep in pair.Value.Deps)
				{
					if (!bundles.ContainsKey(dep))
					{
						throw new InvalidDataException(FileName + ": " + pair.Key + " depends on " + dep + ", which is not a bundle");
					}
				}

				byte[] plain = Encoding.UTF8.GetBytes(new JsonObject
				{
					["name"] = URLName(pair.Key, PlainExtension),
					["assets"] = Json.Clone(pair.Value.Assets)
				}.ToJsonString());
				pair.Value.Hash = Hash(plain);

				string urlName = URLName(pair.Key, CryptExtension);
				var crypt = new JsonObject
				{
					["name"] = urlName,
					["assets"] = new JsonObject
					{
						["assets/assetbundle/resources/" + URLName(pair.Key, ".bytes")] = new JsonObject
						{
							["type"] = "TextAsset",
							["base64"] = Convert.ToBase64String(Encrypt(plain))
						}
					}
				};
				pair.Value.CryptFile = crypt.ToJsonString();
				pair.Value.CryptHash = Hash(Encoding.UTF8.GetBytes(pair.Value.CryptFile));
			}
		}

		/// <summary>"a/b" -> "a+b" + extension, as the client's AssetBundleDownloader names the files.</summary>
		public static string URLName(string bundleName, string extension)
		{
			return bundleName.Replace("/", "+") + extension;
		}

		static string Hash(byte[] data)
		{
			return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
		}

		/// <summary>AES-128-CBC, PKCS7; the IV (from the data's hash, so that a file stays the same) comes first.</summary>
		public static byte[] Encrypt(byte[] plain)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = Encoding.ASCII.GetBytes(BundleKey);
				byte[] iv = MD5.HashData(plain);
				byte[] cipher = aes.EncryptCbc(plain, iv, PaddingMode.PKCS7);
				return iv.Concat(cipher).ToArray();
			}
		}

		/// <summary>The bundle names ("a/b"), in order.</summary>
		public IReadOnlyList<string> Names
		{
			get { return bundles.Keys.ToArray(); }
		}

		/// <summary>The file served under that name for the platform; null for an unknown name.</summary>
		public string Serve(string platform, string file)
		{
			if (file == platform)
			{
				return Manifest(platform, true);
			}
			if (file == platform + UncryptedManifestSuffix)
			{
				return Manifest(platform + UncryptedManifestSuffix, false);
			}
			Bundle bundle;
			if (file.EndsWith(CryptExtension, StringComparison.Ordinal)
				&& bundles.TryGetValue(file.Substring(0, file.Length - CryptExtension.Length).Replace("+", "/"), out bundle))
			{
				return bundle.CryptFile;
			}
			return null;
		}

		string Manifest(string name, bool encrypted)
		{
			var list = new JsonObject();
			foreach (KeyValuePair<string, Bundle> pair in bundles)
			{
				var entry = new JsonObject { ["hash"] = encrypted ? pair.Value.CryptHash : pair.Value.Hash };
				if (!encrypted)
				{
					entry["deps"] = new JsonArray(pair.Value.Deps.Select(dep => (JsonNode)URLName(dep, PlainExtension)).ToArray());
				}
				list[URLName(pair.Key, encrypted ? CryptExtension : PlainExtension)] = entry;
			}
			return new JsonObject
			{
				["name"] = name,
				["assets"] = new JsonObject
				{
					["AssetBundleManifest"] = new JsonObject
					{
						["type"] = "AssetBundleManifest",
						["bundles"] = list
					}
				}
			}.ToJsonString();
		}
	}
}
