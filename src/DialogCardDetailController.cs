using static Constants;
using Models;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Detail view for one card, the card twin of DialogGadgetDetailController: picture, name, level,
/// stats, exp, luck and the favourite toggle. Texts are written on every open, so a card reopened
/// after a combine or an evolution shows its new values; the picture and frames are reloaded only
/// when a different card is opened.
/// </summary>
public class DialogCardDetailController : ADialog
{
	public UnityEngine.Animator Animator;

	private PlayerCharacterModel Card;

	private UICardEntry CardEntry;

	public CanvasGroup FGCanvas;

	public RawImage Illustration;

	public Image DetailFrame;

	public Image TypeIcon;

	public List<GameObject> RarityStars = new List<GameObject>();

	public GameObject NewContainer;

	public UITweener UITweener;

	public Text CardName;

	public Text CardAlias;

	public Text Level;

	public Text MaxLevel;

	public Text HP;

	public Text SP;

	public Text ATK;

	public Text DEF;

	public UIGauge ExpGauge;

	public GameObject ExpUntilNextLevelContainer;

	public GameObject MaxLevelContainer;

	public Text ExpUntilNextLevel;

	public LuckIcon Luck;

	public Toggle FavoriteToggle;

	private const string getCardAnimName = "getCard_rarity_{0}";

	private bool IsShowingUI = true;

	/// <summary>
	/// Null when the shown card is not a user-owned one, which hides the favourite toggle.
	/// </summary>
	private UserCard UserCard
	{
		get
		{
			return this.Card as UserCard;
		}
	}

	/// <summary>
	/// Raised with the entry the dialog was opened from when the favourite toggle changes the
	/// card; a dialog opened from a model has no entry and raises nothing.
	/// </summary>
	public event Action<UICardEntry> OnChangeStatus;

	public void Open(UICardEntry cardEntry)
	{
		this.Open(cardEntry, false);
	}

	public void Open(UICardEntry cardEntry, bool playAnim)
	{
		this.OpenInternal(cardEntry.CharacterModel, cardEntry, playAnim, false);
	}

	public void Open(PlayerCharacterModel card)
	{
		this.Open(card, false, false);
	}

	/// <summary>
	/// Opens on a model alone (a gacha, combine or evolution result, a card the player does not
	/// own), so no list entry is tied to the dialog.
	/// </summary>
	public void Open(PlayerCharacterModel card, bool playAnim, bool skipTransition)
	{
		this.OpenInternal(card, null, playAnim, skipTransition);
	}

	private void OpenInternal(PlayerCharacterModel card, UICardEntry cardEntry, bool playAnim, bool skipTransition)
	{
		if (card == null || card.Card == null)
		{
			return;
		}

		this.CardEntry = cardEntry;

		// Playing forward and then resetting leaves the tweener at its start, so the UI is
		// restored in case it was hidden before.
		this.UITweener.PlayForward();
		this.UITweener.ResetToBeginning();
		this.IsShowingUI = true;
		this.FGCanvas.interactable = true;
		this.FGCanvas.blocksRaycasts = true;

		MasterData_Card master = card.Card;
		if (this.Card != card)
		{
			this.Card = card;
			AssetLoader.LoadToRawImageSync(this.Illustration, master.BustPath);
			this.DetailFrame.sprite = (master.element_id > 0) ? SimpleSingleton<CommonRessourceHolder>.GetInstance.GetDetailFrameForElement(master.Element) : null;
			this.TypeIcon.sprite = (master.type_id > 0) ? SimpleSingleton<CommonRessourceHolder>.GetInstance.GetTypeIconForType((ApiConstants.CardTypes)master.type_id) : null;
			this.SetRarity(master.Rarity.star_num);
		}

		this.CardName.text = master.card_name;
		this.CardAlias.text = master.card_alias;
		this.Level.text = card.level.ToString();
		this.MaxLevel.text = string.Format("/{0}", card.MaxLevel);
		this.HP.text = card.hp.ToString();
		this.SP.text = card.sp.ToString();
		this.ATK.text = card.atk.ToString();
		this.DEF.text = card.def.ToString();

		// A card the player does not own shows an empty gauge and the whole exp of its level as
		// the remaining amount.
		float expRatio;
		int expUntilNextLevel;
		if (this.UserCard != null)
		{
			expRatio = this.UserCard.ExpRatio;
			expUntilNextLevel = this.UserCard.ExpUntilNextLevel;
		}
		else
		{
			expRatio = 0f;
			expUntilNextLevel = (card.CardLevel != null) ? card.CardLevel.exp : 0;
		}
		this.ExpGauge.SetValue(expRatio);
		this.ExpUntilNextLevel.text = expUntilNextLevel.ToString();
		GameObjectExtension.SetActiveSafe(this.ExpUntilNextLevelContainer, !card.IsMaxLevel);
		GameObjectExtension.SetActiveSafe(this.MaxLevelContainer, card.IsMaxLevel);

		this.Luck.Create(card);

		if (this.UserCard != null)
		{
			this.FavoriteToggle.isOn = this.UserCard.IsFavorite;
			this.FavoriteToggle.gameObject.SetActive(true);
		}
		else
		{
			this.FavoriteToggle.gameObject.SetActive(false);
		}

		base.Open(false, skipTransition);

		// The New flag is cleared as soon as it is read, so the badge appears on the first open
		// only.
		bool isNew = master.IsNew;
		GameObjectExtension.SetActiveSafe(this.NewContainer, isNew);
		if (isNew)
		{
			master.IsNew = false;
		}

		if (playAnim)
		{
			// The state name is built from the rarity star count, e.g. 3 stars plays
			// "getCard_rarity_3". The Animator needs a state with that name for every rarity.
			string animName = string.Format(getCardAnimName, master.Rarity.star_num);
			this.Animator.enabled = true;
			this.Animator.Play(animName);
			base.StartCoroutine(this.WaitForIdleAnim_IE(animName));
		}
		else
		{
			this.Animator.enabled = false;
		}
	}

	private void SetRarity(int starNum)
	{
		// Star i is shown when i < starNum, as on the list entries.
		for (int i = 0; i < this.RarityStars.Count; i++)
		{
			GameObjectExtension.SetActiveSafe(this.RarityStars[i], i < starNum);
		}
	}

	private IEnumerator WaitForIdleAnim_IE(string animName)
	{
		// Waits until the Animator has entered the named state and finished one full pass
		// (normalizedTime at least 1). Only then is it disabled, which allows the dialog to close
		// again.
		while (!this.Animator.GetCurrentAnimatorStateInfo(0).IsName(animName) || this.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
		{
			yield return null;
		}
		this.Animator.enabled = false;
		yield break;
	}

	public void Clear()
	{
		this.Card = null;
		this.CardEntry = null;
		this.Illustration.texture = null;
		this.DetailFrame.sprite = null;
		this.TypeIcon.sprite = null;
	}

	public void OnToggle(bool toggleValue)
	{
		SoundManager.PlayCommonSE(UISEType.Validate);
		// Ignores the callback when the value already matches, so setting isOn in Open does not
		// count as a user change.
		if (this.Card != null && this.UserCard != null && toggleValue != this.UserCard.IsFavorite)
		{
			this.UserCard.IsFavorite = toggleValue;
			// Both the shared entry list and the entry this dialog was opened from are refreshed,
			// so every visible copy shows the new favourite state.
			MainUI_CardEntryContainer.RefreshCardEntryForUserCard(this.UserCard);
			if (this.CardEntry != null)
			{
				this.CardEntry.Refresh();
				if (this.OnChangeStatus != null)
				{
					this.OnChangeStatus(this.CardEntry);
				}
			}
		}
	}

	public void OnTap_HideUI()
	{
		if (this.IsShowingUI)
		{
			this.UITweener.PlayForward();
			this.IsShowingUI = false;
			this.FGCanvas.blocksRaycasts = false;
			this.FGCanvas.interactable = false;
		}
	}

	/// <summary>
	/// The first tap brings the hidden UI back, and a later tap closes the dialog. Closing is
	/// refused while the reveal animation is still running.
	/// </summary>
	public void CloseOrShowUI()
	{
		if (!this.IsShowingUI)
		{
			this.IsShowingUI = true;
			this.UITweener.PlayReverse();
			this.FGCanvas.interactable = true;
			this.FGCanvas.blocksRaycasts = true;
		}
		else if (!this.Animator.enabled)
		{
			this.Close();
		}
	}

	public override void OnEscape()
	{
		this.CloseOrShowUI();
	}
}
