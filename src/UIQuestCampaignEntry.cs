/*
 * Shows the combined value of the campaigns of one configured type currently in effect, as a
 * multiplier or stamina fraction, and hides itself when there is nothing to show.
 */
using System.Collections.Generic;
using Models;
using UnityEngine;
using UnityEngine.UI;

public class UIQuestCampaignEntry : MonoBehaviour
{
	public Text CampaignValue;

	public MasterData_Quest_Campaign.Types _campaign_type;

	private List<MasterData_Quest_Campaign> Campaigns = new List<MasterData_Quest_Campaign>();

	private int currValue;

	private void Awake()
	{
		Clear();
	}

	public void Clear()
	{
		Campaigns.Clear();
		currValue = 0;
		base.gameObject.SetActive(false);
	}

	public void AddCampaign(MasterData_Quest_Campaign campaign)
	{
		Campaigns.Add(campaign);
		refreshValue();
		base.gameObject.SetActive(true);
	}

	/// <summary>
	/// True if any stored campaign is in effect right now; false for an empty list.
	/// </summary>
	public bool IsValid()
	{
		for (int i = 0; i < Campaigns.Count; i++)
		{
			if (Campaigns[i].IsValid)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Sums val over campaigns that are in effect. Text and visibility change only when the sum
	/// differs from the last one, so a sum of 0 at start leaves the text untouched.
	/// </summary>
	private void refreshValue()
	{
		int num = 0;
		System.DateTime closeTime = System.DateTime.MaxValue;
		for (int i = 0; i < Campaigns.Count; i++)
		{
			if (Campaigns[i].IsValid)
			{
				num += Campaigns[i].val;
				if (closeTime > Campaigns[i].CloseTime)
				{
					closeTime = Campaigns[i].CloseTime;
				}
			}
		}
		if (currValue != num)
		{
			CampaignValue.text = GetCampaignText(num);
			currValue = num;
			// A total of exactly 100 is treated as no change from normal and hides the entry.
			if (Mathf.Abs((float)num - 100f) <= float.Epsilon)
			{
				base.gameObject.SetActive(false);
			}
			else
			{
				base.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Divides by 100 and rounds, so 300 gives a 3 multiplier and, for stamina, 200 gives "1/2".
	/// Other campaign types give an empty string.
	/// </summary>
	private string GetCampaignText(int value)
	{
		string text = string.Empty;
		switch (_campaign_type)
		{
		case MasterData_Quest_Campaign.Types.Experience:
		case MasterData_Quest_Campaign.Types.Drop:
		case MasterData_Quest_Campaign.Types.Reward:
		case MasterData_Quest_Campaign.Types.HeroPoint:
			text = string.Format("{0}倍", Mathf.RoundToInt((float)value / 100f).ToString());
			break;
		case MasterData_Quest_Campaign.Types.Stamina:
			text = string.Format("1/{0}", Mathf.RoundToInt((float)value / 100f).ToString());
			break;
		}
		return text;
	}
}
