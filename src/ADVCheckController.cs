using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays a story scene (ADV): downloads its script from GameConfig.ADV_URL, a JSON object whose
/// "commands" array holds {"target", "command", "param"} rows (param as the script writes it,
/// e.g. "fadein(0.5,2)"), and runs them one after the other through ADVCommandCreator on the
/// stage's objects, each until it finishes. A target is a RawImage named after it, in a layer
/// of its own under Stage, made the first time it is named. The scene is marked read once played.
/// </summary>
public class ADVCheckController : SimpleSingleton<ADVCheckController>
{
	public RectTransform Stage;

	public bool IsPlaying { get; private set; }

	public Models.MasterData_Adv CurrentADV { get; private set; }

	/// <summary>
	/// The commands run by the last scene, in order, as "command:param".
	/// </summary>
	public List<string> PlayedCommands { get; private set; } = new List<string>();

	public event Action<Models.MasterData_Adv> OnFinishADV;

	private readonly Dictionary<string, RectTransform> targets = new Dictionary<string, RectTransform>();

	/// <summary>
	/// Does nothing while a scene is playing.
	/// </summary>
	public void StartADV(Models.MasterData_Adv adv)
	{
		if (adv == null || IsPlaying)
		{
			return;
		}
		StartCoroutine(PlayADV_IE(adv));
	}

	public RectTransform GetTarget(string name)
	{
		RectTransform target;
		targets.TryGetValue(name ?? string.Empty, out target);
		return target;
	}

	private IEnumerator PlayADV_IE(Models.MasterData_Adv adv)
	{
		IsPlaying = true;
		CurrentADV = adv;
		PlayedCommands.Clear();
		EnsureStage();

		string url = string.Format(GameConfig.ADV_URL, adv.adv_id);
		Hashtable script = null;
		DialogManager.OpenDialog_LoadingIcon();
		using (WWW www = new WWW(url))
		{
			yield return www;
			DialogManager.CloseDialog_LoadingIcon();
			if (string.IsNullOrEmpty(www.error))
			{
				script = HTTP.JsonSerializer.Decode<Hashtable>(www.text);
			}
			else
			{
				Debug.LogError("ADV script download failed (" + url + "): " + www.error);
			}
		}

		ArrayList commands = script != null ? script["commands"] as ArrayList : null;
		if (commands == null)
		{
			IsPlaying = false;
			DialogManager.OpenDialog_OK(Localization.Get("ADV_LoadError"));
			yield break;
		}

		foreach (object entry in commands)
		{
			Hashtable row = entry as Hashtable;
			if (row == null)
			{
				continue;
			}
			string key = Convert.ToString(row["command"]);
			string param = Convert.ToString(row["param"]);
			MarbleADVObjectActionCommand.IActionCommand command = ADVCommandCreator.Instance.GetCommand(key, param);
			if (command == null)
			{
				Debug.LogWarning("ADV " + adv.adv_id + ": command skipped: " + key + " " + param);
				continue;
			}
			PlayedCommands.Add(key + ":" + param);
			command.Ready(Target(Convert.ToString(row["target"])));
			command.Run(0f);
			while (command.IsRunning())
			{
				yield return null;
				command.Run(Time.deltaTime);
			}
		}

		PlayerPrefsHelper.SetADVRead(adv);
		IsPlaying = false;
		if (OnFinishADV != null)
		{
			OnFinishADV(adv);
		}
	}

	/// <summary>
	/// The stage, with the command creator and the slot manager on it, made if missing.
	/// </summary>
	private void EnsureStage()
	{
		if (Stage == null)
		{
			GameObject stage = new GameObject("ADVStage");
			stage.transform.SetParent(transform, false);
			Stage = stage.GetComponent<RectTransform>();
		}
		if (ADVCommandCreator.Instance == null)
		{
			gameObject.AddComponent<ADVCommandCreator>();
		}
		if (ADVPositionManager.Instance == null)
		{
			gameObject.AddComponent<ADVPositionManager>();
		}
	}

	private RectTransform Target(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			name = "Screen";
		}
		RectTransform target;
		if (!targets.TryGetValue(name, out target) || target == null)
		{
			GameObject layer = new GameObject(name + "Layer");
			layer.transform.SetParent(Stage, false);
			GameObject image = new GameObject(name);
			image.transform.SetParent(layer.transform, false);
			image.AddComponent<RawImage>();
			target = image.GetComponent<RectTransform>();
			targets[name] = target;
		}
		return target;
	}
}
