using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Gadget icon of the gadget lists, the deck and the gacha results; the gadget twin of
/// UICardEntry. Holds either a UserGadget or, for a gadget the player does not own, a
/// GadgetDataModel.
/// </summary>
public class UIGadgetEntry : IconBase {
	/// <summary>
	/// Bit flags, combined with |; the values match UICardEntry.LockMask.
	/// </summary>
	public enum LockMask
	{
		None = 0,

		Lock_InDeck = 1 << 1,
		Lock_InFavorite = 1 << 2,
		Lock_Base = 1 << 3,
		Lock_Material = 1 << 4,
	}

	public Button GadgetButton;
	public Image PortraitImage;
	public Image FrameImage;
	public GameObject FavoriteIcon;
	public GameObject Lock_InDeck;
	public GameObject Lock_InFavorite;
	public GameObject Lock_Base;
	public GameObject Lock_Material;
	public Image Lock_InDeck_Text;
	public Image Lock_InFavorite_Text;
	public Image Lock_Base_Text;
	public Image Lock_Material_Text;
	public LongPressEventTrigger press_trigger;
	public Image SelectedIcon;
	public GameObject LevelObject;
	public Text LevelText;
	public List<GameObject> RarityStars = new List<GameObject>();

	public event Action<UIGadgetEntry> OnTapped;

	public LuckIcon level;

	/// <summary>
	/// The owned gadget shown; null for a model-only entry and for the Remove entry.
	/// </summary>
	public Models.UserGadget Gadget { get; private set; }

	public Models.GadgetDataModel GadgetModel { get; private set; }

	/// <summary>
	/// The raw int form of LockMask, tested with &amp; below.
	/// </summary>
	public int lockMask { get; private set; }

	public void SetPressTriggerTime(float time)
	{
		if (press_trigger != null)
		{
			press_trigger.DurationTime = time;
		}
	}

	public void Initialize(Models.UserGadget gadget)
	{
		Gadget = gadget;

		// A UserGadget is its own GadgetDataModel.
		initializeInternal(gadget);
	}

	public void Initialize(Models.GadgetDataModel gadgetModel)
	{
		Gadget = null;

		initializeInternal(gadgetModel);
	}

	void initializeInternal(Models.GadgetDataModel gadgetModel)
	{
		ClearLockMask();
		SetSelectedIcon(false);

		// The same model again keeps the loaded visuals; a null model keeps the previous ones and
		// only clears the lock and selection.
		if (gadgetModel != null && gadgetModel != GadgetModel)
		{
			GadgetModel = gadgetModel;

			AssetLoader.LoadToSprite(PortraitImage, GadgetModel.Gadget.PortraitPath);
			FrameImage.sprite = SimpleSingleton<CommonRessourceHolder>.GetInstance.GetGadgetFrameForElement(GadgetModel.Gadget.rarity_id);

			level.Create(GadgetModel.level, GadgetModel.MaxLevel);
			// The level text is hidden at max level, where the LuckIcon shows its MAX mark.
			LevelText.enabled = !level.IsMax;

			setRarity(GadgetModel.Gadget.rarity_id);
		}

		Refresh();
	}

	public void Refresh()
	{
		if (Gadget != null)
		{
			FavoriteIcon.SetActiveSafe(Gadget.IsFavorite);
		}
		else
		{
			FavoriteIcon.SetActiveSafe(false);

			// Without a UserGadget there is no lock state to show.
			ClearLockMask();
		}
	}

	public void ClearLockMask()
	{
		SetLockMask(LockMask.None);
	}

	public void SetLockMask(LockMask mask)
	{
		lockMask = (int)mask;

		refreshLockMask(true);
	}

	/// <summary>
	/// With no_enabled_tap false the overlay is shown but lets taps through to the gadget.
	/// </summary>
	public void SetLockMask(LockMask mask, bool no_enabled_tap)
	{
		lockMask = (int)mask;

		refreshLockMask(no_enabled_tap);
	}

	/// <summary>
	/// Only one overlay is shown, by priority: Base, then Material, then InDeck, then InFavorite.
	/// </summary>
	void refreshLockMask(bool no_enabled_tap)
	{
		Lock_InDeck.SetActiveSafe(false);
		Lock_InFavorite.SetActiveSafe(false);
		Lock_Base.SetActiveSafe(false);
		Lock_Material.SetActiveSafe(false);

		if ((lockMask & (int)LockMask.Lock_Base) > 0)
		{
			showLock(Lock_Base, Lock_Base_Text, no_enabled_tap);
		}
		else if ((lockMask & (int)LockMask.Lock_Material) > 0)
		{
			showLock(Lock_Material, Lock_Material_Text, no_enabled_tap);
		}
		else if ((lockMask & (int)LockMask.Lock_InDeck) > 0)
		{
			showLock(Lock_InDeck, Lock_InDeck_Text, no_enabled_tap);
		}
		else if ((lockMask & (int)LockMask.Lock_InFavorite) > 0)
		{
			showLock(Lock_InFavorite, Lock_InFavorite_Text, no_enabled_tap);
		}
	}

	/// <summary>
	/// The overlay's Image and text catch raycasts only when no_enabled_tap is true, which is
	/// what blocks taps on the gadget underneath.
	/// </summary>
	void showLock(GameObject lockObject, Image lockText, bool no_enabled_tap)
	{
		lockObject.SetActiveSafe(true);
		lockObject.GetComponent<Image>().enabled = no_enabled_tap;
		if (lockText != null)
		{
			lockText.raycastTarget = no_enabled_tap;
		}
	}

	public void SetSelectedIcon(bool visible)
	{
		SelectedIcon.gameObject.SetActive(visible);
	}

	public void ClearEvents()
	{
		OnTapped = null;
	}

	public void SetInteractive(bool interactive)
	{
		GadgetButton.interactable = interactive;
	}

	public void OnTap()
	{
		SoundManager.PlayCommonSE(Constants.UISEType.Validate);

		if (OnTapped != null)
		{
			OnTapped(this);
		}
	}

	/// <summary>
	/// Opens the gadget details; does nothing until the tutorial is finished, nor on the Remove
	/// entry, which has no model.
	/// </summary>
	public void OnLongPress()
	{
		if (!SimpleSingleton<TutorialManager>.GetInstance.IsFinished) return;

		if (GadgetModel != null)
		{
			SoundManager.PlayCommonSE(Constants.UISEType.Validate);

			// An owned gadget opens from this entry, so a favourite change there reaches the
			// lists; a model-only entry opens from the model.
			if (Gadget != null)
			{
				DialogManager.OpenDialog_GadgetDetails(this);
			}
			else
			{
				DialogManager.OpenDialog_GadgetDetails(GadgetModel);
			}
		}
	}

	/// <summary>
	/// Star i is shown when i &lt; rarity, e.g. rarity 3 shows stars 0 to 2.
	/// </summary>
	void setRarity(int rarityNum)
	{
		for (int i = 0; i < RarityStars.Count; i++)
		{
			RarityStars[i].gameObject.SetActive(i < rarityNum);
		}
	}
}
