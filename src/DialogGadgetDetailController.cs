/*
 * Shows the detail view of one gadget and lets the player mark an owned gadget as a favorite. Open
 * fills every text, gauge and image from the gadget's data, then opens the dialog and can play a
 * rarity animation whose coroutine turns the Animator off when it ends. The Gadget and CardEntry
 * fields are shared by Open, OnToggle and Clear. A tap can hide the foreground UI, and the next
 * tap or escape shows it again before a further one closes the dialog.
 */
using static Constants;
using Models;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DialogGadgetDetailController : ADialog
{
	public UnityEngine.Animator Animator;

	/// <summary>
	/// The gadget on display; Open skips refilling the view when it is handed the same object
	/// again, and Clear nulls it so the next Open refills.
	/// </summary>
	private GadgetDataModel Gadget;

	/// <summary>
	/// The list entry the dialog was opened from, refreshed and passed to OnChangeStatus when the
	/// favorite flag changes; null when opened from a bare model.
	/// </summary>
	private UIGadgetEntry CardEntry;

	public CanvasGroup FGCanvas;

	public RawImage Illustration;

	public RawImage RarityImage;

	public RawImage FGImage;

	public GameObject NewContainer;

	public UITweener UITweener;

	public Text CardName;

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

	public Text PassiveSkill_Name;

	public Text PassiveSkill_Description;

	public Toggle FavoriteToggle;

	private const string getCardAnimName = "getCard_rarity_{0}";

	/// <summary>
	/// False while OnTap_HideUI has hidden the foreground; CloseOrShowUI reads it to choose between
	/// showing the UI again and closing.
	/// </summary>
	private bool IsShowingUI = true;

	/// <summary>
	/// Null for gadgets that are not a UserGadget, which hides the favorite toggle and blocks
	/// favorite changes.
	/// </summary>
	private UserGadget UserCard
	{
		get
		{
			return this.Gadget as UserGadget;
		}
	}

	public event Action<UIGadgetEntry> OnChangeStatus;

	public void Open(UIGadgetEntry gadgetEntry)
	{
		this.Open(gadgetEntry, false);
	}

	public void Open(UIGadgetEntry gadgetEntry, bool playAnim)
	{
		// The entry must be stored after this call, because the three-argument Open resets
		// CardEntry to null.
		this.Open(gadgetEntry.Gadget, playAnim, false);
		this.CardEntry = gadgetEntry;
	}

	public void Open(GadgetDataModel gadget)
	{
		this.Open(gadget, false, false);
	}

	private void SetBGTextureForRarity(MasterData_Gadget gadget)
	{
		// The image is cleared and hidden first, then shown only if the synchronous load succeeds,
		// so a failed load never leaves the previous gadget's background visible.
		this.RarityImage.texture = null;
		GameObjectExtension.SetActiveSafe(this.RarityImage.gameObject, false);
		bool active = AssetLoader.LoadToRawImageSync(this.RarityImage, gadget.BGPath);
		GameObjectExtension.SetActiveSafe(this.RarityImage.gameObject, active);
	}

	private void SetFGTextureForRarity(MasterData_Gadget gadget)
	{
		this.FGImage.texture = null;
		bool active = AssetLoader.LoadToRawImageSync(this.FGImage, gadget.FGPath);
		GameObjectExtension.SetActiveSafe(this.FGImage.gameObject, active);
	}

	public void Open(GadgetDataModel gadget, bool playAnim, bool skipTransition)
	{
		// num and num2 hold the gauge ratio and the experience still needed, taken from the owned
		// gadget when it is one.
		float num = 0f;
		int num2 = 0;
		this.CardEntry = null;
		// Playing forward and then resetting to the beginning puts the tweener in its starting
		// state on each open.
		this.UITweener.PlayForward();
		this.UITweener.ResetToBeginning();
		// The whole view is refilled only when a different gadget is passed; reopening the same
		// one keeps the current texts and textures.
		if (this.Gadget != gadget)
		{
			this.Gadget = gadget;
			this.CardName.text = gadget.Gadget.gadget_name;
			this.Level.text = gadget.level.ToString();
			this.MaxLevel.text = string.Format("/{0}", gadget.Gadget.max_level);
			this.HP.text = gadget.hp.ToString();
			this.SP.text = gadget.sp.ToString();
			this.ATK.text = gadget.atk.ToString();
			this.DEF.text = gadget.def.ToString();
			this.SetBGTextureForRarity(gadget.Gadget);
			this.SetFGTextureForRarity(gadget.Gadget);
			if (gadget is UserGadget)
			{
				UserGadget userGadget = gadget as UserGadget;
				num = userGadget.ExpRatio;
				num2 = userGadget.ExpUntilNextLevel;
			}
			else
			{
				// A gadget the player does not own shows an empty gauge and the experience value
				// of its level entry as the amount left.
				num = 0f;
				num2 = gadget.CardLevel.exp;
			}
			this.ExpGauge.SetValue(num);
			this.ExpUntilNextLevel.text = num2.ToString();
			// Exactly one of the two containers is shown: the remaining experience below max
			// level, or the max-level marker at it.
			GameObjectExtension.SetActiveSafe(this.ExpUntilNextLevelContainer, !gadget.IsMaxLevel);
			GameObjectExtension.SetActiveSafe(this.MaxLevelContainer, gadget.IsMaxLevel);
			AssetLoader.LoadToRawImageSync(this.Illustration, gadget.Gadget.IllustrationPath);
			if (gadget.PassiveSkill != null)
			{
				this.PassiveSkill_Name.text = gadget.PassiveSkill.skill_name;
				this.PassiveSkill_Description.text = gadget.PassiveSkill.description;
			}
			else
			{
				this.PassiveSkill_Name.text = Localization.Get("Dialog_ObjectDetails_NoSkillName");
				this.PassiveSkill_Description.text = Localization.Get("Dialog_ObjectDetails_NoSkillDescription");
			}
			// OnToggle returns early when the toggle already matches IsFavorite, so setting it to
			// the stored value here changes nothing.
			if (this.UserCard != null)
			{
				this.FavoriteToggle.isOn = this.UserCard.IsFavorite;
				this.FavoriteToggle.gameObject.SetActive(true);
			}
			else
			{
				this.FavoriteToggle.gameObject.SetActive(false);
			}
		}
		if (this.Gadget != null)
		{
			base.Open(false, skipTransition);
			// The "new" badge is shown this one time and the flag is cleared at once, so later
			// opens no longer show it.
			bool isNew = this.Gadget.Gadget.IsNew;
			GameObjectExtension.SetActiveSafe(this.NewContainer, isNew);
			if (isNew)
			{
				this.Gadget.Gadget.IsNew = false;
			}
			if (playAnim)
			{
				// The state name is built from the rarity's star count, e.g. 3 stars plays
				// "getCard_rarity_3".
				string text = string.Format("getCard_rarity_{0}", gadget.Gadget.Rarity.star_num);
				this.Animator.enabled = true;
				this.Animator.Play(text);
				base.StartCoroutine(this.WaitForIdleAnim_IE(text));
			}
			else
			{
				this.Animator.enabled = false;
			}
		}
	}

	/// <summary>
	/// Waits frame by frame until layer 0 is in the named state and its normalized time reaches 1,
	/// then turns the Animator off, which lets CloseOrShowUI close again.
	/// </summary>
	private IEnumerator WaitForIdleAnim_IE(string animName)
	{
		while (!this.Animator.GetCurrentAnimatorStateInfo(0).IsName(animName) || this.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
		{
			yield return null;
		}
		this.Animator.enabled = false;
		yield break;
	}

	public void Clear()
	{
		this.Illustration.texture = null;
		this.Gadget = null;
		this.CardEntry = null;
		this.Illustration.texture = null;
		this.RarityImage.texture = null;
		this.FGImage.texture = null;
	}

	public void OnToggle(bool toggleValue)
	{
		SoundManager.PlayCommonSE(UISEType.Validate);
		// The favorite is written only for an owned gadget whose stored value differs from the
		// toggle.
		if (this.Gadget != null && this.UserCard != null && toggleValue != this.UserCard.IsFavorite)
		{
			this.UserCard.IsFavorite = toggleValue;
			// Both the shared entry list and the entry the dialog came from are refreshed, so
			// every view reflects the new flag.
			MainUI_GadgetEntryContainer.RefreshGadgetEntryForUserGadget(this.UserCard);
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
			// The foreground canvas stops taking input while hidden, so taps reach whatever calls
			// CloseOrShowUI.
			this.FGCanvas.blocksRaycasts = false;
			this.FGCanvas.interactable = false;
		}
	}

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
