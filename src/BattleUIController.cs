using UnityEngine;

/// <summary>
/// The in-battle UI: its parts (skill buttons, the character panel, HP gauges, floating texts,
/// timers, the rescue item counter, the input feedback), and where drop effects fly to. Hidden
/// until the Battle phase.
/// </summary>
public class BattleUIController : SimpleSingleton<BattleUIController>
{
	public CanvasGroup CanvasGroup;

	public GameObject InputFeedbackController;
	public Transform InputModeContainer;

	public SkillUIManager SkillUIManager;
	public PlayerUIController PlayerUIController;
	public HPGaugeManager HPGaugeManager;
	public BattleTextManager TextManager;

	public RescueItemCounter RescueItemCounter;
	public TimerUIController TimerUIController_Survive;
	public TimerUIController TimerUIController_TimeLimit;

	#region Drop targets
	public Transform Drop_CoinIconTransform;
	public Transform Drop_CommonIconTransform;
	public Transform Drop_RareIconTransform;
	#endregion

	public bool IsUIVisible { get; private set; }

	/// <summary>
	/// Shows or hides the whole UI; hidden, it takes no input.
	/// </summary>
	public void SetUIVisible(bool visible)
	{
		IsUIVisible = visible;
		if (CanvasGroup != null)
		{
			CanvasGroup.alpha = visible ? 1f : 0f;
			CanvasGroup.interactable = visible;
			CanvasGroup.blocksRaycasts = visible;
		}
	}
}
