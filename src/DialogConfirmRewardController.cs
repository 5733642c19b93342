using System;
using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows what the player is about to get (a generic entry of the reward) with a question; YES
/// closes it and calls onYes, NO only closes it.
/// </summary>
public class DialogConfirmRewardController : ADialog
{
	public UIGenericEntry RewardEntry;
	public Text Content;

	private Action onYes;

	public void Open(IRewardInfo reward, string message, Action onYes)
	{
		RewardEntry.Initialize(reward);
		Content.text = message;
		this.onYes = onYes;
		Open();
	}

	public void OnTap_YES()
	{
		Action yes = onYes;
		onYes = null;
		Close();
		if (yes != null)
		{
			yes();
		}
	}

	public void OnTap_NO()
	{
		onYes = null;
		Close();
	}

	public override void OnEscape()
	{
		OnTap_NO();
	}
}
