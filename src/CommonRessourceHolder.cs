/*
 * Holds sprites and colors set as fields and maps enum or integer IDs to them. Most lookups are
 * one-based, so value n reads index n - 1, and an index past the end returns null instead of
 * throwing. GetColorForElement is zero-based and falls back to white. Item icons are picked by
 * item type, with null for types that have no icon.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommonRessourceHolder : SimpleSingleton<CommonRessourceHolder> {

    public List<Sprite>	DetailFrames = new List<Sprite> ();
    public List<Sprite>	CardBGs = new List<Sprite> ();
    public List<Sprite>	CardFrames = new List<Sprite> ();
    public List<Sprite>	GadgetFrames = new List<Sprite> ();
    public List<Sprite>	StoneIcons = new List<Sprite> ();
    public List<Sprite>	TypeIcons = new List<Sprite> ();

    public Color[] ColorForElements;

    //User stuff
    public Sprite IconOrb;
    public Sprite IconCoin;
    public Sprite IconFriendPoint;
    public Sprite[] Icon_LessonDrinks;

    /// <summary>
    /// Element 3 reads CardBGs[2]; with only two sprites, 2 &gt; 2 fails and null is returned.
    /// </summary>
    public Sprite GetCardBGForElement (ApiConstants.CardElements element) {
        if (CardBGs.Count > (int)element - 1) {
            return CardBGs [(int)element - 1];
        } else {
            return null;
        }
    }

    public Sprite GetCardFrameForElement (ApiConstants.CardElements element) {
        if (CardFrames.Count > (int)element - 1) {
            return CardFrames [(int)element - 1];
        } else {
            return null;
        }
    }

    /// <summary>
    /// Rarity is one-based, so rarity 1 maps to GadgetFrames[0].
    /// </summary>
    public Sprite GetGadgetFrameForElement (int rarity) {
        if (GadgetFrames.Count > rarity - 1) {
            return GadgetFrames [rarity - 1];
        } else {
            return null;
        }
    }

    public Sprite GetTypeIconForType (ApiConstants.CardTypes type) {
        if (TypeIcons.Count > (int)type - 1) {
            return TypeIcons[(int)type - 1];
        } else {
            return null;
        }
    }

    public Sprite GetDetailFrameForElement (ApiConstants.CardElements element) {
        if (DetailFrames.Count > (int)element - 1) {
            return DetailFrames [(int)element - 1];
        } else {
            return null;
        }
    }

    /// <summary>
    /// Stone IDs are one-based like the other sprite lookups.
    /// </summary>
    public Sprite GetStoneIconForStone (int stoneID) {
        if (StoneIcons.Count > stoneID - 1) {
            return StoneIcons [stoneID - 1];
        } else {
            return null;
        }
    }

    /// <summary>
    /// Each of the three sub-game items maps to Icon_LessonDrinks slot 0, 1 or 2 when the array is
    /// long enough, and both purchase item types share the orb icon. Any other type, or an array
    /// that is too short, returns null.
    /// </summary>
    public Sprite GetIconForItemType (Models.MasterData_Item.Items item) {

		switch (item) {
		case Models.MasterData_Item.Items.SubGame_Short :
			if(Icon_LessonDrinks.Length > 0)
				return Icon_LessonDrinks [0];
			break;
		case Models.MasterData_Item.Items.SubGame_Medium :
			if(Icon_LessonDrinks.Length > 1)
				return Icon_LessonDrinks [1];
			break;
		case Models.MasterData_Item.Items.SubGame_Long:
			if(Icon_LessonDrinks.Length > 2)
				return Icon_LessonDrinks [2];
			break;
		case Models.MasterData_Item.Items.HeroPoint:
				return IconFriendPoint;
		case Models.MasterData_Item.Items.InGameCurrency:
				return IconCoin;
		case Models.MasterData_Item.Items.PaidPurchaseItem:
		case Models.MasterData_Item.Items.FreePurchaseItem:
				return IconOrb;


		} 
		return null;
    }

    /// <summary>
    /// Indexed by the raw element value without the minus one the sprite lookups use, so element 1
    /// reads ColorForElements[1].
    /// </summary>
    public Color GetColorForElement(ApiConstants.CardElements element) {
        if(ColorForElements.Length > (int)element) {
            return ColorForElements[(int)element];
        } else {
            return Color.white;
        }
    }
}
