using System.Collections.Generic;
using Models;
using UnityEngine.UI;

/// <summary>
/// Tells the player a challenge was cleared: its name and what it gives. Challenges cleared
/// together are told one after another, each OK showing the next.
/// </summary>
public class DialogNotificationChallengeController : ADialog
{
	public Text ChallengeName;
	public Text RewardText;

	private Queue<MasterData_Challenge> waiting = new Queue<MasterData_Challenge>();

	/// <summary>
	/// The challenge shown, null when closed.
	/// </summary>
	public MasterData_Challenge Challenge { get; private set; }

	public void Open(MasterData_Challenge challenge)
	{
		if (Challenge != null)
		{
			waiting.Enqueue(challenge);
			return;
		}
		Show(challenge);
		Open();
	}

	private void Show(MasterData_Challenge challenge)
	{
		Challenge = challenge;
		ChallengeName.text = challenge.name;
		var rewards = new List<string>();
		foreach (MasterData_ChallengeReward reward in challenge.ChallengeRewards)
		{
			rewards.Add(string.Format("{0} × {1}", RewardInfo.GetRewardName(reward), reward.num));
		}
		RewardText.text = string.Join("\n", rewards);
	}

	public void OnTap_OK()
	{
		if (waiting.Count > 0)
		{
			Show(waiting.Dequeue());
			return;
		}
		Challenge = null;
		Close();
	}

	public override void OnEscape()
	{
		OnTap_OK();
	}
}
