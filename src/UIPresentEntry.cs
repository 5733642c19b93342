/*
 * A present-list row that fills its title, amount and message, shows the reward through a child
 * UIGenericEntry, and shows the time left before the present expires.
 */
using Models;
using UnityEngine;
using UnityEngine.UI;

public class UIPresentEntry : UIEntry<UserPresentModel>
{
	public UIGenericEntry EntryPrefab;

	public Transform EntryHolder;

	public Text title;

	public Text num;

	public Text message;

	public Text time;

	private UIGenericEntry entry;

	/// <summary>
	/// Creates the child only once per row and reuses it when the row is initialized again.
	/// </summary>
	private void generateGenericEntry()
	{
		if (entry == null)
		{
			GameObject gameObject = Object.Instantiate(EntryPrefab.gameObject);
			gameObject.transform.SetParent(EntryHolder, false);
			gameObject.GetComponent<RectTransform>().Stretch();
			entry = gameObject.GetComponent<UIGenericEntry>();
		}
	}

	public override void OnInitialize(UserPresentModel model)
	{
		generateGenericEntry();
		title.text = model.title;
		num.text = model.num.ToString();
		message.text = model.message;
		SetEntryIcon();
		// Expiry is the creation time plus a configured number of days, 60 when the config has no
		// value, compared against server time.
		int @int = MonoSingleton<WebModelData>.GetInstance.MasterData.Configs.GetInt(MasterData_Configs.ConfigKeys.PresentTTL, 60);
		System.DateTime dateTime = ApiManager.UnixTimeStampToDateTime(model.create_at);
		System.DateTime dateTime2 = dateTime.AddDays(@int);
		System.DateTime currentServerTime = ApiManager.GetCurrentServerTime();
		System.TimeSpan timeSpan = dateTime2 - currentServerTime;
		// Two or more whole days left shows days. Any positive time under that shows whole hours,
		// truncated: 1 day 20 hours left shows 44. Zero or less shows expired.
		if (timeSpan.Days >= 2)
		{
			time.text = string.Format(Localization.Get("PresentEntry_RemainingDays"), timeSpan.Days);
		}
		else if (timeSpan.TotalSeconds > 0.0)
		{
			time.text = string.Format(Localization.Get("PresentEntry_RemainingHours"), (int)timeSpan.TotalHours);
		}
		else
		{
			time.text = Localization.Get("PresentEntry_Expired");
		}
	}

	private void SetEntryIcon()
	{
		entry.Initialize((IRewardInfo)Model);
	}
}
