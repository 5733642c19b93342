/*
 * Shows the login bonus screens one after another from the login data: first each campaign bonus
 * in turn, then the comeback screen when there is a comeback rank, then the normal screen.
 * OpenDialog copies the campaign bonus list into tmpBonusInfo and shows the first screen that
 * applies; each tap of the button moves on through OnTap_Button and SwitchWindow. A tap on the
 * normal screen closes the dialog, and if presents are waiting the present menu opens next.
 */
using Models;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogLoginBonusController : ADialog
{
	public enum DialogType
	{
		Nomal,
		ComeBack,
		Campaign
	}

	[SerializeField]
	private LoginBonusNomalContainer totalLogin;

	[SerializeField]
	private LoginBonusNomalContainer continueLogin;

	[SerializeField]
	private LoginBonusComebackContainer comebackLogin;

	[SerializeField]
	private LoginBonusCampaignContainer campaignLogin;

	[SerializeField]
	private GameObject nomalLoginParent;

	[SerializeField]
	private GameObject comebackLoginParent;

	[SerializeField]
	private GameObject campaignLoginParent;

	[SerializeField]
	private RawImage NormalLoginTexture;

	[SerializeField]
	private RawImage ComebackLoginTexture;

	[SerializeField]
	private RawImage campainLoginTexture;

	/// <summary>
	/// Which screen is showing, read by OnTap_Button to choose the next one.
	/// </summary>
	private DialogLoginBonusController.DialogType currentDialogType = DialogLoginBonusController.DialogType.Campaign;

	/// <summary>
	/// Campaign bonuses not yet shown; each campaign screen removes the entry it shows.
	/// </summary>
	private List<UserEventBonusInfo> tmpBonusInfo = new List<UserEventBonusInfo>();

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public void OpenDialog()
	{
		// A non-null event bonus list comes first even if it is empty, in which case
		// OpenDialog_Campaign returns without changing any screen.
		if (MonoSingleton<WebModelData>.GetInstance.UserInfos.login.event_bonus != null)
		{
			this.tmpBonusInfo = new List<UserEventBonusInfo>(MonoSingleton<WebModelData>.GetInstance.UserInfos.login.event_bonus);
			this.OpenDialog_Campaign();
		}
		else if (MonoSingleton<WebModelData>.GetInstance.UserInfos.login.comeback_rank != 0)
		{
			this.OpenDialog_ComeBack();
		}
		else
		{
			this.OpenDialog_Nomal();
		}
		this.Open();
	}

	private void OpenDialog_Nomal()
	{
		// Without both normal containers the method leaves the screens and currentDialogType
		// unchanged.
		if (this.totalLogin == null)
		{
			return;
		}
		if (this.continueLogin == null)
		{
			return;
		}
		this.currentDialogType = DialogLoginBonusController.DialogType.Nomal;
		AssetLoader.LoadToRawImage(this.NormalLoginTexture, "Textures/CampaignLogin/login_title_normal");
		this.nomalLoginParent.SetActive(true);
		this.comebackLoginParent.SetActive(false);
		this.campaignLoginParent.SetActive(false);
		this.totalLogin.Initialize();
		this.continueLogin.Initialize();
		this.totalLogin.ActivateContainer(null);
		this.continueLogin.ActivateContainer(null);
		// The voice is taken from the main card of the first character in the current deck.
		int character_id = MonoSingleton<WebModelData>.GetInstance.UserInfos.CurrentDeck.DeckCharacters[0].MainCard.Card.character_id;
		UISoundHelper.VoicePlay(character_id, 3);
	}

	private void OpenDialog_ComeBack()
	{
		this.currentDialogType = DialogLoginBonusController.DialogType.ComeBack;
		AssetLoader.LoadToRawImage(this.ComebackLoginTexture, "Textures/CampaignLogin/login_title_comeback");
		this.comebackLoginParent.SetActive(true);
		this.nomalLoginParent.SetActive(false);
		this.campaignLoginParent.SetActive(false);
		this.comebackLogin.Initialize();
		this.comebackLogin.ActivateContainer(null);
	}

	private void OpenDialog_Campaign()
	{
		// With no campaign entries left nothing changes, and the previous screen stays.
		if (this.tmpBonusInfo.Count == 0)
		{
			return;
		}
		// The title texture path ends with the event ID looked up from the first remaining bonus's
		// ID.
		string texturePath = string.Format("Textures/CampaignLogin/CampaignLogin_{0}", MonoSingleton<WebModelData>.GetInstance.MasterData.LoginBonuses.GetEventIDFromBonusID(this.tmpBonusInfo[0].id));
		AssetLoader.LoadToRawImage(this.campainLoginTexture, texturePath);
		this.currentDialogType = DialogLoginBonusController.DialogType.Campaign;
		this.campaignLoginParent.SetActive(true);
		this.comebackLoginParent.SetActive(false);
		this.nomalLoginParent.SetActive(false);
		this.campaignLogin.bonusInfo = this.tmpBonusInfo[0];
		this.campaignLogin.Initialize();
		// Removing the shown entry is what moves the next tap on to the following bonus or to a
		// later screen.
		this.tmpBonusInfo.Remove(this.tmpBonusInfo[0]);
	}

	private void RefreshDialog_Campaign()
	{
		this.campaignLogin.Refresh();
	}

	private void SwitchWindow(DialogLoginBonusController.DialogType type)
	{
		if (type == DialogLoginBonusController.DialogType.Campaign)
		{
			// The campaign container is refreshed first, then loaded with the next remaining
			// bonus.
			this.RefreshDialog_Campaign();
			this.OpenDialog_Campaign();
			return;
		}
		if (type == DialogLoginBonusController.DialogType.ComeBack)
		{
			this.OpenDialog_ComeBack();
			return;
		}
		if (type != DialogLoginBonusController.DialogType.Nomal)
		{
			return;
		}
		this.OpenDialog_Nomal();
	}

	public override void Close()
	{
		// The three RawImage references are set to null here, and later loads in this component
		// use these same fields.
		this.NormalLoginTexture = null;
		this.ComebackLoginTexture = null;
		this.campainLoginTexture = null;
		base.Close();
		// After the dialog closes, the present menu opens when the player has at least one present
		// waiting.
		if (MonoSingleton<WebModelData>.GetInstance.UserInfos.present.total > 0)
		{
			MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.Present);
		}
	}

	public void OnTap_Button()
	{
		switch (this.currentDialogType)
		{
		case DialogLoginBonusController.DialogType.Nomal:
			this.Close();
			break;
		case DialogLoginBonusController.DialogType.ComeBack:
			this.SwitchWindow(DialogLoginBonusController.DialogType.Nomal);
			break;
		// From a campaign screen the order is: any remaining campaign bonus, then the comeback
		// screen if the comeback rank is not zero, then the normal screen.
		case DialogLoginBonusController.DialogType.Campaign:
			if (this.tmpBonusInfo.Count != 0)
			{
				this.SwitchWindow(DialogLoginBonusController.DialogType.Campaign);
			}
			else if (MonoSingleton<WebModelData>.GetInstance.UserInfos.login.comeback_rank != 0)
			{
				this.SwitchWindow(DialogLoginBonusController.DialogType.ComeBack);
			}
			else
			{
				this.SwitchWindow(DialogLoginBonusController.DialogType.Nomal);
			}
			break;
		}
	}
}
