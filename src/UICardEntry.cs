/*
 * Card icon that shows a portrait, element frame and background, level, rarity stars, a favorite
 * mark, a selection mark and at most one lock overlay. It is filled either from a user card, which
 * keeps the favorite mark and lock overlays, or from a bare character model, for which Refresh
 * always clears the lock mask. A tap raises OnTapped with a sound. A long press, once the tutorial
 * is finished, plays the character's voice and opens the card details dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// カードリスト、デッキ、ガチャ結果で使用するカード画像
/// 英雄詳細でも使います
/// </summary>
public class UICardEntry : IconBase {
    /// <summary>
    /// Bit flags, so several locks can be combined in one mask; for example, Lock_InDeck |
    /// Lock_Luck is 2 | 32 = 34.
    /// </summary>
    public enum LockMask
    {
        None = 0,

        Lock_InDeck = 1 << 1,
        Lock_InFavorite = 1 << 2,
        Lock_Base = 1 << 3,
        Lock_Material = 1 << 4,
        Lock_Luck = 1 << 5,
        Lock_Same = 1 << 6,
    }

	public Button CardButton;
	public Image PortraitImage;
	public Image BGImage;
	public Image FrameImage;
	public GameObject FavoriteIcon;
    public GameObject Lock_InDeck;
    public GameObject Lock_InFavorite;
    public GameObject Lock_Base;
    public GameObject Lock_Material;
    public GameObject Lock_Luck;
    public GameObject Lock_Same;
    public Image Lock_InDeck_Text;
    public Image Lock_InFavorite_Text;
    public Image Lock_Base_Text;
    public Image Lock_Material_Text;
    public Image Lock_Luck_Text;
    public Image Lock_Same_Text;
    public LongPressEventTrigger press_trigger;
    public Image SelectedIcon;
    public GameObject LevelObject;
    public Text LevelText;
    public List<GameObject> RarityStars = new List<GameObject>();

    public event Action<UICardEntry> OnTapped;

    public LuckIcon level;

    public Models.UserCard Card { get; private set; }

    public Models.PlayerCharacterModel CharacterModel { get; private set; }

    /// <summary>
    /// Int form of the last LockMask given to SetLockMask, which refreshLockMask tests bit by bit.
    /// </summary>
    public int lockMask { get; private set; }

    public void SetPressTriggerTime(float time)
    {
        if (press_trigger != null)
        {
            press_trigger.DurationTime = time;
        }
    }

	/// <summary>
	/// Keeps the card in Card and passes it on as the character model. A null card passes null,
	/// which keeps the previous visuals, but Refresh then hides the favorite mark and the lock
	/// overlays.
	/// </summary>
	public void Initialize( Models.UserCard card )
	{
		Card = card;

		Models.PlayerCharacterModel model = null;
		if( Card != null )
		{
			model = Card;
		}

		initializeInternal( model );
	}

    /// <summary>
    /// Card is cleared first, so Refresh hides the favorite mark and clears any lock mask for this
    /// entry.
    /// </summary>
    public void Initialize( Models.PlayerCharacterModel characterModel )
    {
        Card = null;

        initializeInternal( characterModel );
    }

	/// <summary>
	/// The lock mask and selection mark are reset on every call. Images, level and stars are
	/// reloaded only when the model is non-null and differs from the current one; passing the same
	/// model again only reruns Refresh.
	/// </summary>
	public void initializeInternal( Models.PlayerCharacterModel characterModel )
	{
        ClearLockMask();
		SetSelectedIcon( false );

		if( characterModel != null && characterModel != CharacterModel ) {

			CharacterModel = characterModel;

			AssetLoader.LoadToSprite( PortraitImage , CharacterModel.Card.PortraitPath );
			FrameImage.sprite = SimpleSingleton<CommonRessourceHolder>.GetInstance.GetCardFrameForElement( CharacterModel.Card.Element );
			BGImage.sprite = SimpleSingleton<CommonRessourceHolder>.GetInstance.GetCardBGForElement(CharacterModel.Card.Element);

            level.Create( CharacterModel.level , CharacterModel.MaxLevel );
            // Level text is hidden once the level icon reports the maximum level.
            if ( level.IsMax )
            {
                LevelText.enabled = false;
            }
            else
            {
                LevelText.enabled = true;
            }

            setRarity( CharacterModel.Card.rarity_id );
		}

		Refresh();
	}

	public void Refresh()
	{
		if( Card != null ) {

			FavoriteIcon.SetActiveSafe( Card.IsFavorite );

		} else {

			FavoriteIcon.SetActiveSafe( false );

            ClearLockMask();
		}
	}

    public void ClearLockMask()
    {
        SetLockMask( LockMask.None );
    }

    public void SetLockMask( LockMask mask )
    {
        lockMask = (int)mask;

        refreshLockMask();
    }

    /// <summary>
    /// With no_enabled_tap false, the overlay is still shown, but its Image is disabled and its
    /// text stops being a raycast target, so neither catches pointer events. The one-argument
    /// overload passes true.
    /// </summary>
    public void SetLockMask(LockMask mask ,bool no_enabled_tap)
    {
        lockMask = (int)mask;

        refreshLockMask(no_enabled_tap);
    }

    void refreshLockMask()
    {
        refreshLockMask(true);
    }

    void refreshLockMask( bool no_enabled_tap )
    {
        // All overlays are hidden first so that only the chosen one remains. With mask 34 (InDeck
        // and Luck), only the InDeck overlay is shown because InDeck comes earlier in the chain.
        Lock_InDeck.SetActiveSafe( false );
        Lock_InFavorite.SetActiveSafe( false );
        Lock_Base.SetActiveSafe( false );
        Lock_Material.SetActiveSafe( false );
        Lock_Luck.SetActiveSafe( false );
        Lock_Same.SetActiveSafe(false);

        // Only one lock overlay is shown, picked by priority: Base, then Material, then InDeck,
        // then InFavorite, then Luck, then Same.
        if ( ( lockMask & (int)LockMask.Lock_Base ) > 0 )
        {
            Lock_Base.SetActiveSafe( true );
            Lock_Base.GetComponent<Image>().enabled = no_enabled_tap;
            if ( Lock_Base_Text != null)
            {
                Lock_Base_Text.raycastTarget = no_enabled_tap;
            }
        }
        else if ( ( lockMask & (int)LockMask.Lock_Material ) > 0 )
        {
            Lock_Material.SetActiveSafe( true );
            Lock_Material.GetComponent<Image>().enabled = no_enabled_tap;
            if (Lock_Material_Text != null)
            {
                Lock_Material_Text.raycastTarget = no_enabled_tap;
            }
        }
        else if ( ( lockMask & (int)LockMask.Lock_InDeck ) > 0 )
        {
            Lock_InDeck.SetActiveSafe( true );
            Lock_InDeck.GetComponent<Image>().enabled = no_enabled_tap;
            if (Lock_InDeck_Text != null)
            {
                Lock_InDeck_Text.raycastTarget = no_enabled_tap;
            }
        }
        else if ( ( lockMask & (int)LockMask.Lock_InFavorite ) > 0 )
        {
            Lock_InFavorite.SetActiveSafe( true );
            Lock_InFavorite.GetComponent<Image>().enabled = no_enabled_tap;
            if (Lock_InFavorite_Text != null)
            {
                Lock_InFavorite_Text.raycastTarget = no_enabled_tap;
            }
        }else if(( lockMask & (int)LockMask.Lock_Luck ) > 0){
            Lock_Luck.SetActiveSafe(true);
            Lock_Luck.GetComponent<Image>().enabled = no_enabled_tap;
            if(Lock_Luck_Text != null)
            {
                Lock_Luck_Text.raycastTarget = no_enabled_tap;
            }
        }else if(( lockMask & (int)LockMask.Lock_Same ) > 0){
            Lock_Same.SetActiveSafe(true);
            Lock_Same.GetComponent<Image>().enabled = no_enabled_tap;
            if(Lock_Same_Text != null)
            {
                Lock_Same_Text.raycastTarget = no_enabled_tap;
            }
        }
    }

	public void SetSelectedIcon( bool visible )
	{
        SelectedIcon.gameObject.SetActive( visible );
	}

    public void ClearEvents()
    {
        OnTapped = null;
    }

    public void SetInteractive( bool interactive )
    {
        CardButton.interactable = interactive;
    }

	public void OnTap()
	{
        SoundManager.PlayCommonSE( Constants.UISEType.Validate );

		if( OnTapped != null )
		{
			OnTapped( this );
		}
	}

    /// <summary>
    /// Does nothing until the tutorial is finished. The details dialog receives this entry when it
    /// holds a user card, and only the character model otherwise.
    /// </summary>
    public void OnLongPress()
    {
        if ( !SimpleSingleton<TutorialManager>.GetInstance.IsFinished ) return;

        SoundManager.PlayCommonSE( Constants.UISEType.Validate );

        if( CharacterModel != null )
        {
            int card_id = CharacterModel.Card.character_id;
            UISoundHelper.VoicePlay( card_id , "chara_launch" );

            if ( Card != null )
            {
                DialogManager.OpenDialog_CardDetails( this );
            }else if ( CharacterModel != null )
            {
                DialogManager.OpenDialog_CardDetails( CharacterModel );
            }
        }
    }

    /// <summary>
    /// Shows the first rarityNum stars and hides the rest; with rarity 3 and five stars, indexes 0
    /// to 2 are visible and 3 and 4 are hidden.
    /// </summary>
    void setRarity(int rarityNum)
    {
        for (int i = 0; i < RarityStars.Count; i++)
        {
            RarityStars[i].gameObject.SetActive(i < rarityNum);

        }
    }
}
