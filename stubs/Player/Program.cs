// Stand-in for the engine's player at start-up: registers the scene table, loads the first scene,
// runs frames and reads an input script (see README.md for its commands).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: Player SCRIPT [ARG...]");
				return 2;
			}
			GameServer.Server server = null;
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
			{
				server = GameServer.Server.Start();
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
				// A new server knows no user: without a data folder given, start with a new one too.
				if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DATA_DIR")))
					Environment.SetEnvironmentVariable("GAME_DATA_DIR", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-player-" + Guid.NewGuid().ToString("N")));
				Console.WriteLine("[player] game server stand-in at " + server.BaseUrl);
			}
			foreach (string name in SceneTable.Register())
				Console.WriteLine("[player] not in the build yet: " + name);
			SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[player] scene loaded: " + scene.name + " (" + mode + ")");
			SceneManager.LoadScene(0);
			EngineLoop.Step();
			foreach (string raw in File.ReadAllLines(args[0]))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				// $1, $2... stand for the arguments given after the script.
				for (int i = args.Length - 1; i >= 1; i--)
					line = line.Replace("$" + i, args[i]);
				Console.WriteLine("[player] > " + line);
				if (!Run(line))
					break;
			}
			if (server != null)
				server.Stop();
			return 0;
		}

		/// <summary>Runs one script line; answers false on quit.</summary>
		public static bool Run(string line)
		{
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			switch (words[0])
			{
				case "frames":
					EngineLoop.RunFrames(int.Parse(words[1]));
					break;
				case "wait":
					EngineLoop.RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture));
					break;
				case "tap":
					Input.Tap(words.Length >= 3 ? Point(words, 1) : new Vector2(Screen.width / 2f, Screen.height / 2f));
					EngineLoop.Step();
					break;
				case "hold":
					Hold(Point(words, 1), Number(words[3]));
					break;
				case "drag":
					Drag(Point(words, 1), Point(words, 3), Number(words[5]));
					break;
				case "press":
					string label = line.Substring(5).Trim();
					int hash = label.LastIndexOf('#');
					int index = 0;
					if (hash > 0 && int.TryParse(label.Substring(hash + 1), out index))
						label = label.Substring(0, hash);
					else
						index = 0;
					GUIRecord.Press(label, index);
					EngineLoop.Step();
					if (!GUIRecord.LastPressFound)
						Console.WriteLine("[player] no GUI button or toggle \"" + label + "\"");
					break;
				case "key":
					Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
					EngineLoop.Step();
					break;
				case "call":
					Call(words[1], words.Skip(2).ToArray());
					EngineLoop.Step();
					break;
				case "type":
					Type(line.Substring(4).Trim());
					EngineLoop.Step();
					break;
				case "realtime":
					EngineLoop.OnFrameEnd += Pace;
					break;
				case "until":
					return Until(words);
				case "screen":
					PrintScreen();
					break;
				case "quit":
					return false;
				default:
					Console.WriteLine("[player] unknown command: " + words[0]);
					break;
			}
			return true;
		}

		static float Number(string word)
		{
			return float.Parse(word, CultureInfo.InvariantCulture);
		}

		/// <summary>The screen point (pixels from the bottom-left) given by the two words from index.</summary>
		static Vector2 Point(string[] words, int index)
		{
			return new Vector2(Number(words[index]), Number(words[index + 1]));
		}

		/// <summary>Frames that many seconds take (at least one).</summary>
		static int FramesFor(float seconds)
		{
			return Math.Max(1, (int)Math.Ceiling(seconds / Time.FrameStep - 0.001f));
		}

		/// <summary>Puts the pointer down at the point, keeps it there for that long, then lifts it.</summary>
		public static void Hold(Vector2 point, float seconds)
		{
			Input.PointerDown(point);
			EngineLoop.Step();
			EngineLoop.RunFrames(FramesFor(seconds));
			Input.PointerUp(point);
			EngineLoop.Step();
		}

		/// <summary>Puts the pointer down at from, moves it to to over that long (a step a frame), then lifts it.</summary>
		public static void Drag(Vector2 from, Vector2 to, float seconds)
		{
			Input.PointerDown(from);
			EngineLoop.Step();
			int frames = FramesFor(seconds);
			for (int i = 1; i <= frames; i++)
			{
				Input.PointerMove(Vector2.Lerp(from, to, (float)i / frames));
				EngineLoop.Step();
			}
			Input.PointerUp(to);
			EngineLoop.Step();
		}

		/// <summary>
		/// Calls a public method of the active component of that type, as a scene's button would;
		/// "Type#N.Method" takes the N-th (from 0) of several, in the order their objects were made.
		/// </summary>
		public static void Call(string target, string[] args)
		{
			int dot = target.LastIndexOf('.');
			string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
			int index = 0;
			int hash = typeName.IndexOf('#');
			if (hash >= 0)
			{
				index = int.Parse(typeName.Substring(hash + 1));
				typeName = typeName.Substring(0, hash);
			}
			MonoBehaviour component = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(c => c.GetType().Name == typeName && c.isActiveAndEnabled).Skip(index).FirstOrDefault();
			if (component == null)
			{
				Console.WriteLine("[player] no active " + typeName);
				return;
			}
			MethodInfo method = null;
			object[] values = null;
			foreach (MethodInfo candidate in component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				if (candidate.Name != methodName || candidate.GetParameters().Length != args.Length)
					continue;
				try
				{
					values = candidate.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray();
					method = candidate;
					break;
				}
				catch (Exception)
				{
				}
			}
			if (method == null)
			{
				Console.WriteLine("[player] no public " + target + " taking these " + args.Length + " argument(s)");
				return;
			}
			object result = method.Invoke(component, values);
			if (result is System.Collections.IEnumerator)
				component.StartCoroutine((System.Collections.IEnumerator)result);
		}

		static object Parse(string text, Type type)
		{
			if (text == "null" && !type.IsValueType)
				return null;
			if (type == typeof(string))
				return text;
			if (type.IsEnum)
				return Enum.Parse(type, text);
			if (!type.IsPrimitive)
				throw new ArgumentException("no script form for " + type.Name);
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		/// <summary>Sets the text of the first active input field, as typing into it does.</summary>
		static void Type(string text)
		{
			InputField field = UnityEngine.Object.FindObjectsOfType<InputField>().FirstOrDefault(f => f.isActiveAndEnabled);
			if (field == null)
				Console.WriteLine("[player] no active input field");
			else
				field.text = text;
		}

		static DateTime nextFrame;

		/// <summary>Keeps frames to their length in real time, so that runs in other processes keep pace.</summary>
		static void Pace()
		{
			DateTime now = DateTime.UtcNow;
			if (nextFrame > now)
				System.Threading.Thread.Sleep(nextFrame - now);
			nextFrame = (nextFrame > now ? nextFrame : now).AddSeconds(Time.FrameStep);
		}

		/// <summary>
		/// "until PATTERN [SECONDS]": runs frames until a line of the screen (as `screen` prints it)
		/// matches the regular expression, at most SECONDS (60) of game time; the script ends if none does.
		/// </summary>
		static bool Until(string[] words)
		{
			float seconds = 60f;
			int last = words.Length - 1;
			bool timed = last >= 2 && float.TryParse(words[last], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
			if (!timed)
				seconds = 60f;
			var pattern = new System.Text.RegularExpressions.Regex(string.Join(" ", words.Skip(1).Take(timed ? last - 1 : last)));
			float end = Time.unscaledTime + seconds;
			while (Time.unscaledTime < end)
			{
				string line = ScreenLines().FirstOrDefault(l => pattern.IsMatch(l));
				if (line != null)
				{
					Console.WriteLine(line);
					return true;
				}
				EngineLoop.Step();
			}
			Console.WriteLine("[player] never shown: " + pattern + "; the script ends");
			return false;
		}

		/// <summary>
		/// Prints each active object, under no disabled Canvas (a closed menu's), that shows a text, an image, a button, a toggle or a GUI text,
		/// then what the immediate-mode GUI drew in the last frame.
		/// </summary>
		public static void PrintScreen()
		{
			foreach (string line in ScreenLines())
				Console.WriteLine(line);
		}

		static System.Collections.Generic.IEnumerable<string> ScreenLines()
		{
			foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
			{
				if (go.GetComponentsInParent<Canvas>(true).Any(canvas => !canvas.enabled))
					continue;
				var guiText = go.GetComponent<GUIText>();
				if (guiText != null && guiText.isActiveAndEnabled)
					yield return "[screen] " + Path(go.transform) + ": gui text \"" + guiText.text + "\"";
				var text = go.GetComponent<Text>();
				var toggle = go.GetComponent<Toggle>();
				var button = go.GetComponent<Button>();
				string shown = text != null ? "text \"" + text.text + "\""
					: toggle != null ? "toggle " + (toggle.isOn ? "on" : "off")
					: button != null ? "button" + (button.interactable ? "" : " (not interactable)")
					: go.GetComponent<Image>() != null ? "image" + (go.GetComponent<Image>().fillAmount < 1f ? " filled " + Mathf.RoundToInt(go.GetComponent<Image>().fillAmount * 100f) + "%" : "")
					: go.GetComponent<RawImage>() != null ? "raw image"
					: null;
				if (shown != null)
					yield return "[screen] " + Path(go.transform) + ": " + shown;
			}
			foreach (string drawn in GUIRecord.Lines)
				yield return "[gui] " + drawn;
		}

		static string Path(Transform t)
		{
			return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
		}
	}
}
