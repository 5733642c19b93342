/*
 * Fills one quest row from a quest model: the new and cleared markers, the quest and mission
 * names, the stamina cost, the difficulty frame, the solo and multi icons and the campaign badges.
 * OnInitialize is the entry point and does the work only when it receives a different model
 * object. It stores that object in CurrentModel, which refreshStamina then reads. Campaign badges
 * go into five holders, one per campaign type, and at most three holders are filled. A valid
 * stamina campaign also changes the cost and tints its text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQuestEntry : UIEntry<Models.MasterData_Quest>
{
	public Sprite MultiPlayIcon_SoloON;
	public Sprite MultiPlayIcon_SoloOFF;
	public Sprite MultiPlayIcon_MultiON;
	public Sprite MultiPlayIcon_MultiOFF;
	public Sprite FrameDesign_Normal;
	public Sprite FrameDesign_Hard;
	public Image FrameDesign;
	public Text Name;
	public Text MissionText;
	public Text StaminaCost;
	public GameObject NewIcon;
	public GameObject ClearIcon;
	public Image MultiPlayIcon_Solo;
	public Image MultiPlayIcon_Multi;
	public UIQuestCampaignEntry Campaign_Stamina;
	public UIQuestCampaignEntry Campaign_Drop;
	public UIQuestCampaignEntry Campaign_Experience;
	public UIQuestCampaignEntry Campaign_Reward;
	public UIQuestCampaignEntry Campaign_Hero;
	public Color StaminaColor_Normal = Color.black;
	public Color StaminaColor_Campaign = Color.red;

	/// <summary>
	/// Last model given to OnInitialize, compared by reference to skip repeated refreshes.
	/// refreshStamina reads it, so it must be set before that call.
	/// </summary>
	private Models.MasterData_Quest CurrentModel;

	/// <summary>
	/// Last number written to StaminaCost. OnInitialize resets it to -1 so the text is rewritten
	/// even when the new quest shows the same number as the old one.
	/// </summary>
	private int currStamina;

	/// <summary>
	/// Cap on how many campaign holders may report IsValid at the same time.
	/// </summary>
	private const int MaxCampaignDisplayCount = 3;

	/// <summary>
	/// A MultiType other than these three leaves both icon sprites as they were.
	/// </summary>
	void refreshMultiplayIcon( Models.MasterData_Quest model )
	{
		switch( model.MultiType )
		{
			case Models.MasterData_Quest.MultiTypes.ALL:
			MultiPlayIcon_Solo.sprite = MultiPlayIcon_SoloON;
			MultiPlayIcon_Multi.sprite = MultiPlayIcon_MultiON;
			break;
			case Models.MasterData_Quest.MultiTypes.MultiOnly:
			MultiPlayIcon_Solo.sprite = MultiPlayIcon_SoloOFF;
			MultiPlayIcon_Multi.sprite = MultiPlayIcon_MultiON;
			break;
			case Models.MasterData_Quest.MultiTypes.SoloOnly:
			MultiPlayIcon_Solo.sprite = MultiPlayIcon_SoloON;
			MultiPlayIcon_Multi.sprite = MultiPlayIcon_MultiOFF;
			break;
		}
	}

	/// <summary>
	/// Hard gets the hard frame; Normal and any other difficulty get the normal frame.
	/// </summary>
	Sprite GetFrameDesign( Models.MasterData_Quest model )
	{
		switch( model.Difficulty )
		{
			case Models.MasterData_Quest.Difficulties.Normal:
			return FrameDesign_Normal;
			case Models.MasterData_Quest.Difficulties.Hard:
			return FrameDesign_Hard;
			default:
			return FrameDesign_Normal;
		}

	}

	/// <summary>
	/// Counts the holders that currently report IsValid, from 0 to 5.
	/// </summary>
	int GetConcurrentCampaignCount()
	{
		int count = 0;
		count += !this.Campaign_Stamina.IsValid() ? 0 : 1;
		count += !this.Campaign_Drop.IsValid() ? 0 : 1;
		count += !this.Campaign_Experience.IsValid() ? 0 : 1;
		count += !this.Campaign_Reward.IsValid() ? 0 : 1;
		count += !this.Campaign_Hero.IsValid() ? 0 : 1;

		return count;
	}

	void refreshCampaigns( Models.MasterData_Quest model )
	{
		// All holders are emptied first so badges from the previously shown quest don't carry
		// over.
		this.Campaign_Stamina.Clear();
		this.Campaign_Drop.Clear();
		this.Campaign_Experience.Clear();
		this.Campaign_Reward.Clear();
		this.Campaign_Hero.Clear();

		// The cap counts holders, not campaigns, and is re-evaluated after every AddCampaign. The
		// loop ends as soon as three holders are valid, and the remaining campaigns are skipped.
		for( int i = 0; i < model.Campaigns.Count && this.GetConcurrentCampaignCount() < UIQuestEntry.MaxCampaignDisplayCount; ++i )
		{
			// Invalid campaigns, and types without a case below, add nothing.
			if( model.Campaigns[i].IsValid )
			{
				switch( model.Campaigns[i].Type )
				{
					case Models.MasterData_Quest_Campaign.Types.Stamina:
					{
						this.Campaign_Stamina.AddCampaign( model.Campaigns[i] );
					}
					break;
					case Models.MasterData_Quest_Campaign.Types.Drop:
					{
						this.Campaign_Drop.AddCampaign( model.Campaigns[i] );
					}
					break;
					case Models.MasterData_Quest_Campaign.Types.Experience:
					{
						this.Campaign_Experience.AddCampaign( model.Campaigns[i] );
					}
					break;
					case Models.MasterData_Quest_Campaign.Types.Reward:
					{
						this.Campaign_Reward.AddCampaign( model.Campaigns[i] );
					}
					break;
					case Models.MasterData_Quest_Campaign.Types.HeroPoint:
					{
						this.Campaign_Hero.AddCampaign( model.Campaigns[i] );
					}
					break;
				}
			}
		}
	}

	void refreshStamina()
	{
		int displayVal = this.CurrentModel.cost;

		int totalCampaignVal = 0;
		int campaignCount = 0;
		// Check for applicable campaigns.
		for( int i = 0; i < this.CurrentModel.Campaigns.Count; ++i )
		{
			// Only valid Stamina campaigns count, and their val fields are summed.
			if( this.CurrentModel.Campaigns[i].Type == Models.MasterData_Quest_Campaign.Types.Stamina
			   && this.CurrentModel.Campaigns[i].IsValid )
			{
				campaignCount++;
				totalCampaignVal += this.CurrentModel.Campaigns[i].val;
			}
		}

		if( campaignCount > 0 )
		{
			// Stamina campaign values are summed and the cost is divided by them as percentages,
			// e.g. cost 10 with two campaigns of 50 gives 10 / (100 / 100) = 10; the result is
			// floored and never below zero.
			displayVal = Mathf.Max( Mathf.FloorToInt( (float)this.CurrentModel.cost / ( (float)totalCampaignVal / 100.0f ) ), 0 );
			this.StaminaCost.color = this.StaminaColor_Campaign;
		}
		else
		{
			// With no stamina campaign, the base cost is shown in the normal color.
			this.StaminaCost.color = this.StaminaColor_Normal;
		}
		// The label text is assigned only when the number actually changes.
		if( this.currStamina != displayVal )
		{
			this.StaminaCost.text = displayVal.ToString();
			this.currStamina = displayVal;
		}
	}

	public override void OnInitialize( Models.MasterData_Quest model )
	{
		// Reference comparison, so passing the same model again does nothing. Passing null stores
		// null but leaves the displayed row unchanged.
		if( model != this.CurrentModel )
		{
			this.CurrentModel = model;
			if( model != null )
			{
				this.NewIcon.SetActive(model.IsNew);
				this.ClearIcon.SetActive(model.IsCleared);
				this.Name.text = model.name;
				this.MissionText.text = model.QuestMission.name;
				this.currStamina = -1;
				this.refreshStamina();
				this.FrameDesign.sprite = this.GetFrameDesign( model );

				this.refreshMultiplayIcon( model );
				this.refreshCampaigns( model );
			}
		}
	}

	// Update is called once per frame
	void Update()
	{

	}
}
