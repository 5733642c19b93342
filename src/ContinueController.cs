using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The panel offered after a loss while continues are left: continue (the heroes come back) or
/// give up (the quest ends lost).
/// </summary>
public class ContinueController : MonoBehaviour
{
	public GameObject Panel;
	public Text RemainingText;

	public bool IsOpen { get; private set; }

	/// <summary>
	/// Shows the panel with the continues left
	/// </summary>
	public void Open()
	{
		IsOpen = true;
		if (Panel != null)
		{
			Panel.SetActive(true);
		}
		if (RemainingText != null && MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest != null)
		{
			int remaining = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.continue_cnt - SimpleSingleton<BattleStatisticsManager>.GetInstance.Statistics.ContinueUsedCount;
			RemainingText.text = remaining.ToString();
		}
	}

	public void OnTap_Continue()
	{
		Close();
		SimpleSingleton<BattlePhaseManager>.GetInstance.SetContinue();
	}

	public void OnTap_Cancel()
	{
		Close();
		SimpleSingleton<BattlePhaseManager>.GetInstance.SetContinueCancel();
	}

	private void Close()
	{
		IsOpen = false;
		if (Panel != null)
		{
			Panel.SetActive(false);
		}
	}
}
