/*
 * Switches an inventory menu between a card list and a gadget list, each revealed by its own
 * UITweener. OnTap_InventorySwitch cycles to the next type with animated tweens, while SetMenuType
 * jumps to a given type instantly. Both start refreshDisplay_IE with the old type and then store
 * the new one in CurrentMenuType and in the static _menuType. OnMenuActivate reads _menuType to
 * reopen on that type. Lifecycle calls go to both child lists before the base class handles them.
 */
using System.Collections;
using UnityEngine;

public class MainUI_InventoryController : AUIMenuEventListener
{
	public enum MenuTypes
	{
		/// <summary>
		/// BEGIN and END only bound the range, and the real types lie strictly between them; the
		/// switch cycle relies on Card and Gadget being consecutive values.
		/// </summary>
		BEGIN = 0,
		Card = 1,
		Gadget = 2,
		
		//------------------------
		END,
	}
	
	public MenuTypes CurrentMenuType { get; private set; }
	
	/// <summary>
	/// True while refreshDisplay_IE runs; OnTap_InventorySwitch ignores taps during that time, so
	/// transitions never overlap.
	/// </summary>
	public bool IsInTransition { get; private set; }
	
	public MainUI_CardInventoryController CardInventory;
	public MainUI_GadgetInventoryController GadgetInventory;

	public UITweener CardInventoryVisibility;
	public UITweener GadgetInventoryVisibility;

	public UIList_SwitchButtonContainer SwitchButtonController;

	/// <summary>
	/// Guards Reset so the tweeners are rewound and hidden only on the first SetMenuType call.
	/// </summary>
	private bool isInitialized { get; set; }
	
	public float IconLongPressTime = 0.2f;
	
	protected virtual void Awake()
	{}

	private void Reset()
	{
		if (!isInitialized)
		{
			if (CardInventoryVisibility != null)
			{
				CardInventoryVisibility.ResetToBeginning();
				CardInventoryVisibility.gameObject.SetActive(false);
			}
			
			if (GadgetInventoryVisibility != null)
			{
				GadgetInventoryVisibility.ResetToBeginning();
				GadgetInventoryVisibility.gameObject.SetActive(false);
			}
			
			isInitialized = true;
		}
	}
	
	private UITweener GetTweenerForMenuType(MenuTypes menuType)
	{
		switch (menuType)
		{
		case MenuTypes.Card: return CardInventoryVisibility;
		case MenuTypes.Gadget: return GadgetInventoryVisibility;
		default: return null;
		}
	}
	
	private AListController GetListControllerForMenuType(MenuTypes menuType)
	{
		switch (menuType)
		{
		case MenuTypes.Card: return CardInventory;
		case MenuTypes.Gadget: return GadgetInventory;
		default: return null;
		}
	}
	
	public void OnTap_InventorySwitch()
	{
		if (IsInTransition)
			return;
		
		// Example: from Gadget (2) the next value is 3, which equals END, so it wraps to BEGIN +
		// 1, which is Card.
		var newType = (MenuTypes)((int)CurrentMenuType + 1);
		
		if (newType >= MenuTypes.END)
		{
			newType = MenuTypes.BEGIN + 1;
		}
		
		if (CurrentMenuType != newType)
		{
			// The coroutine receives the old type before CurrentMenuType is overwritten, and it
			// runs up to its first yield right away, so IsInTransition is already true here.
			base.StartCoroutine(this.refreshDisplay_IE(CurrentMenuType, newType , false));
			CurrentMenuType = newType;
			_menuType = CurrentMenuType;
			
			if (SwitchButtonController != null)
			{
				// InventorySwitchButtonの表示形式を切り替える
				SwitchButtonController.ChangeButtonSprite(CurrentMenuType);
			}
		}
	}
	
	protected virtual void OnSwitchToMenuType(MenuTypes newMenuType)
	{
	}
	
	/// <summary>
	/// Hides the old list, shows the new one, reverses the old tweener and plays the new one
	/// forward. When not instant, it waits each frame while either tweener is still enabled, then
	/// deactivates the old tweener's object and calls OnSwitchToMenuType.
	/// </summary>
	private IEnumerator refreshDisplay_IE(MenuTypes from, MenuTypes to, bool instant)
	{
		IsInTransition = true;
		
		var fromList = this.GetListControllerForMenuType(from);
		var toList = this.GetListControllerForMenuType(to);
		
		if (fromList != null)
		{
			fromList.SetDisplayed(false);
		}
		
		if (toList != null)
		{
			toList.SetDisplayed(true);
		}
				
		var fromTweener = GetTweenerForMenuType(from);
		var toTweener = GetTweenerForMenuType(to);
		
		if (fromTweener != null)
		{
			if (instant)
			{
				fromTweener.ResetToBeginning();
			}
			else
			{
				fromTweener.PlayReverse();
			}
		}
		
		if (toTweener != null)
		{
			toTweener.gameObject.SetActive(true);
			
			if (instant)
			{
				// A tween factor of 1 puts the new tweener at its end state, so the following
				// PlayForward starts from fully shown.
				toTweener.tweenFactor = 1f;
			}
			
			toTweener.PlayForward();
		}

		if (!instant)
		{
			while (fromTweener != null && fromTweener.enabled)
			{
				yield return null;
			}
			
			while (toTweener != null && toTweener.enabled)
			{
				yield return null;
			}
		}
		
		if (fromTweener != null)
		{
			fromTweener.gameObject.SetActive(false);
		}
		
		this.OnSwitchToMenuType(to);
		
		IsInTransition = false;
	}
	
	public void SetRemoveEntryVisible(bool visible)
	{
		CardInventory.SetRemoveEntryVisible(visible);
		GadgetInventory.SetRemoveEntryVisible(visible);
	}
	
	public void SetMenuType(MenuTypes newMenuType)
	{
		this.Reset();
		
		// BEGIN (0), or any cast value below it, falls back to Card; this also covers the static
		// _menuType, which holds BEGIN by default until something sets it.
		if (newMenuType <= 0)
		{
			newMenuType = MenuTypes.Card;
		}
		
		if (CurrentMenuType != newMenuType)
		{
			this.gameObject.SetActive(true);
			// With instant set, the coroutine never yields, so the whole transition finishes
			// inside this call.
			base.StartCoroutine(this.refreshDisplay_IE(CurrentMenuType, newMenuType, true));
			CurrentMenuType = newMenuType;
			_menuType = newMenuType;
			
			if (SwitchButtonController != null)
			{
				// InventorySwitchButtonの表示形式を切り替える
				SwitchButtonController.ChangeButtonSprite(CurrentMenuType);
			}
		}
	}
	
	public void RefreshEntries()
	{
		var listController = this.GetListControllerForMenuType(this.CurrentMenuType);
		
		if (SwitchButtonController != null)
		{
			// InventorySwitchButtonの表示形式を切り替える
			SwitchButtonController.ChangeButtonSprite(CurrentMenuType);
		}
		
		// The current type must already be Card or Gadget here; otherwise listController is null.
		listController.RefreshEntries();
	}
	
	/// <summary>
	/// ContainerMenuを開いた時に使用するメニュータイプ.
	/// </summary>
	/// <value>The type of the menu.</value>
	protected static MenuTypes _menuType { get; private set; }
	
	/// <summary>
	/// ContainerMenuを開いた時に使用するメニュータイプを外部から指定する.
	/// </summary>
	/// <param name="menuType">Menu type.</param>
	public static void SetMenuTypeToOpen(MenuTypes menuType)
	{
		_menuType = menuType;
	}
	
	public override void OnMenuActivate()
	{
		this.SetMenuType(_menuType);
		CardInventory.OnMenuActivate();
		GadgetInventory.OnMenuActivate();
		base.OnMenuActivate();
		
		this.CardInventory.SetPressTime(IconLongPressTime);
		this.GadgetInventory.SetPressTime(IconLongPressTime);
	}

	public override Coroutine Initialize() 
	{
		this.CardInventory.Initialize();
		this.GadgetInventory.Initialize();
		return base.Initialize();
	}
	
	public override void OnMenuDeactivate()
	{
		CardInventory.OnMenuDeactivate();
		GadgetInventory.OnMenuDeactivate();
		base.OnMenuDeactivate ();
	}
	
	public override void OnGainFocus()
	{
		CardInventory.OnGainFocus();
		GadgetInventory.OnGainFocus();
		base.OnGainFocus ();
	}
	
	public override void OnLoseFocus()
	{
		CardInventory.OnLoseFocus();
		GadgetInventory.OnLoseFocus();
		base.OnLoseFocus ();
	}
	
	public override void OnPrepareDeactivate()
	{
		CardInventory.OnPrepareDeactivate();
		GadgetInventory.OnPrepareDeactivate();
		base.OnPrepareDeactivate ();
	}
	
	public override void OnRemoveFromHistory()
	{
		CardInventory.OnRemoveFromHistory();
		GadgetInventory.OnRemoveFromHistory();
		base.OnRemoveFromHistory ();
	}
}
