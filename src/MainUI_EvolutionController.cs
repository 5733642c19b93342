/*
 * Runs the evolution screen for the object stored as the current evolution base in WebModelData,
 * which is either a card or a gadget. On activation it shows that object's details, marks it in
 * red when it is not at max level, and builds one pooled entry for each evolution recipe found in
 * master data. When the scroll view changes subdivision, the matching entry becomes current and
 * decides whether the evolve button is enabled. Tapping evolve asks for confirmation and calls the
 * API controller with the current entry's recipe and chosen materials. On success it plays the
 * evolution animation, opens the result's details and goes back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MainUI_EvolutionController : AUIMenuEventListener
{
	public GameObject LevelNotEnoughContainer;
	public UIObjectDetails CardDetails;
	public Button EvolveButton;
	
	public MainUI_EvolutionEntry EvolutionEntryPrefab;
	public Transform Holder;
	
	public UIScrollRectSubDivision ScrollRect;
	
	public MainUI_Evolution_ObjectMaterialMenu MaterialSelectionMenu;
    public MainUI_Evolution_APIController APIController;
	
	public Text BaseCardLevelStaticText;
	public Text BaseCardLevelText;

    public Image luck_icon;
	/// <summary>
	/// Index of the scroll subdivision last reported, used into CurrentEvolutions; it can exceed
	/// the list, so most readers bounds-check it first.
	/// </summary>
	int CurrentEvolutionIndex;

	/// <summary>
	/// Entries are reused across refreshes; CurrentEvolutions holds only those activated by the
	/// last RefreshEntries, in recipe-list order.
	/// </summary>
	private PoolSystem<MainUI_EvolutionEntry> evolutionPool = new PoolSystem<MainUI_EvolutionEntry>();
	private List<MainUI_EvolutionEntry> CurrentEvolutions = new List<MainUI_EvolutionEntry>();
	
    /// <summary>
    /// Handed to every entry's ChangeParameterTextColor together with the base object.
    /// </summary>
    public Color _change_color = Color.white;

    void Awake()
	{
		// Seeds the pool with one entry parented under Holder.
		evolutionPool.GeneratePoolFromPrefab(EvolutionEntryPrefab, 1, Holder);
		
		// Subscribed once here and not removed in this class, unlike the dialog events in
		// OnMenuActivate.
		ScrollRect.OnChangeCurrSubDivision += onChangeCurrentEvolution;
	}

    public override Coroutine Initialize()
    {
        return StartCoroutine(Initialize_IE());
    }

    /// <summary>
    /// The second bundle load starts only after the first has finished.
    /// </summary>
    IEnumerator Initialize_IE()
    {
        var op = AssetLoader.LoadBundleAsync("Textures/CardBusts");
        {
            yield return op;
        }

        var op2 = AssetLoader.LoadBundleAsync("Textures/GadgetBusts");
        {
            yield return op2;
        }
    }
	
	/// <summary>
	/// With no entries, index 0 is not below Count, so the button is disabled.
	/// </summary>
	void onChangeCurrentEvolution(int newIndex)
	{
		CurrentEvolutionIndex = newIndex;
		
		if(CurrentEvolutionIndex < CurrentEvolutions.Count)
		{
			EvolveButton.interactable = CurrentEvolutions[CurrentEvolutionIndex].CanEvolve();
		}
		else
		{
			EvolveButton.interactable = false;
		}
	}

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		
		//Reset Menus
		MaterialSelectionMenu.Reset();
		
		// With no base, only the details are cleared; level text colours and the warning container
		// keep their previous state.
		if(MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase != null)
		{
			if(MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.ObjectType == ApiConstants.ObjectTypes.Card)
			{
                // The luck icon shows only for cards; the null check lets the menu work without an
                // icon assigned.
                if (luck_icon != null) { luck_icon.enabled = true; }

				CardDetails.Initialize(MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase as Models.UserCard, false);
            }
			else
			{
                if (luck_icon != null) { luck_icon.enabled = false; }
                CardDetails.Initialize(MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase as Models.UserGadget);
			}

			// A base below max level gets red level texts and the "level not enough" container; at
			// max level both texts turn white and it hides.
			BaseCardLevelStaticText.color = !MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.IsMaxLevel?Color.red:Color.white;
			BaseCardLevelText.color = !MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.IsMaxLevel ? Color.red : Color.white;
			
			LevelNotEnoughContainer.SetActiveSafe(!MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.IsMaxLevel);
	}
		else
		{
			CardDetails.Clear();
		}
		
		RefreshEntries();
		
		
		// Added on every activation and removed in OnMenuDeactivate, so each open keeps a single
		// handler per dialog.
		DialogManager.GetInstance.CardDetailController.OnChangeStatus += onChangeCardStatus;
		DialogManager.GetInstance.GadgetDetailController.OnChangeStatus += onChangeGadgetStatus;
	}
	
	public override void OnMenuDeactivate()
	{
		//Prevents crash if the DialogManager was destoryed
		if(DialogManager.HasInstance())
		{
			DialogManager.GetInstance.CardDetailController.OnChangeStatus -= onChangeCardStatus;
			DialogManager.GetInstance.GadgetDetailController.OnChangeStatus -= onChangeGadgetStatus;
		}

		base.OnMenuDeactivate();
	}

	/// <summary>
	/// Re-runs auto-selection on the current entry only when the changed card is now a favorite;
	/// the material menu closes either way.
	/// </summary>
	void onChangeCardStatus(UICardEntry cardEntry)
	{
		if(cardEntry.Card.IsFavorite && CurrentEvolutionIndex < CurrentEvolutions.Count)
		{
			CurrentEvolutions[CurrentEvolutionIndex].RefreshAutoSelect();
		}
		
		MaterialSelectionMenu.OnTap_CloseMenu();
	}
	
	/// <summary>
	/// Same as the card handler, for gadget status changes.
	/// </summary>
	void onChangeGadgetStatus(UIGadgetEntry gadgetEntry)
	{
		if(gadgetEntry.Gadget.IsFavorite && CurrentEvolutionIndex < CurrentEvolutions.Count)
		{
			CurrentEvolutions[CurrentEvolutionIndex].RefreshAutoSelect();
		}
		
		MaterialSelectionMenu.OnTap_CloseMenu();
	}


	public void RefreshEntries()
	{
		// Clearing first keeps entries from a previous base from staying visible or selectable.
		CurrentEvolutions.Clear();
		evolutionPool.DeactivateAll();

        // Stays empty when there is no base or its type is neither card nor gadget, leaving no
        // entries and a disabled button.
        List<Models.IMasterData_ObjectEvolution> evolutions = new List<Models.IMasterData_ObjectEvolution>();

        if (MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase != null)
		{
			if(MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.ObjectType == ApiConstants.ObjectTypes.Card)
			{
				int card_id = (MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase as Models.UserCard).card_id;
				evolutions = MonoSingleton<WebModelData>.GetInstance.MasterData.CardEvolutions.GetCardEvolutionsForCardIDAsItem(card_id);
			}
			else if(MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.ObjectType == ApiConstants.ObjectTypes.Gadget)
			{
				int gadget_id = (MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase as Models.UserGadget).gadget_id;
				evolutions = MonoSingleton<WebModelData>.GetInstance.MasterData.GadgetEvolutions.GetGadgetEvolutionsForGadgetIDAsItem(gadget_id);
			}
		}

        for (int i = 0; i < evolutions.Count; i++)
        {
            // Null recipes are skipped, so an entry's index counts only the non-null recipes
            // before it.
            if (evolutions[i] != null)
            {
                MainUI_EvolutionEntry newEntry = evolutionPool.Get();
                newEntry.EvolutionController = this;
                newEntry.Initialize(evolutions[i]);
                newEntry.gameObject.SetActive(true);
                newEntry.CardDetails.ChangeParameterTextColor(_change_color, MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase);
                CurrentEvolutions.Add(newEntry);
            }
        }
	
		ScrollRect.WarpToTop();
		
		// Recomputes the button for the first entry directly after warping to the top.
		onChangeCurrentEvolution(0);
	}

    /// <summary>
    /// Clears the shared base so the next open starts without one, and resets every entry before
    /// dropping them.
    /// </summary>
    public override void OnRemoveFromHistory()
    {
        if (MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase != null)
        {
            MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase = null;
        }

        for (int i = 0; i < CurrentEvolutions.Count; i++)
        {
            CurrentEvolutions[i].Reset();
        }

        CurrentEvolutions.Clear();
    }



	//called from UI
	public void OnTap_Evolution()
	{
		if(CurrentEvolutions[CurrentEvolutionIndex].CanEvolve())
		{
			DialogManager.OpenDialog_YESNO(Localization.Get("CardCombineSelection_Button_Confirm"), Localization.Get("CardEvolution_Confirm_Content"), StartEvolution, null);
		}
	}

	void StartEvolution()
	{
		StartCoroutine(DoEvolution_IE());
	}
		
	IEnumerator DoEvolution_IE()
	{
		// Sends the base, the current entry's recipe and its selected cards and gadgets; when the
		// call fails, nothing further happens.
		yield return APIController.DoAPI(MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase, CurrentEvolutions[CurrentEvolutionIndex].CardEvolution, CurrentEvolutions[CurrentEvolutionIndex].SelectedUserCards, CurrentEvolutions[CurrentEvolutionIndex].SelectedUserGadgets);
		if(APIController.Succeeded)
		{
			// The evolved object is read back from UserInfos under the base object's id.
			Models.IUserObject resultObject = null;
			if(MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.ObjectType == ApiConstants.ObjectTypes.Card)
			{
				resultObject = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserCardForID(MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.id);
			}
			else if(MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.ObjectType == ApiConstants.ObjectTypes.Gadget)
			{
				resultObject = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserGadgetForID(MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.id);
			}
			
			yield return MainUI_CombineEvolAnimationController.OpenEvolution(MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase, resultObject);
			// Waits until the animation menu closes before showing the result.
			while(MonoSingleton<UIMenuManager>.GetInstance.IsMenuOpen(UIMenuDefinitions.Menu.CombineEvolAnimation))
			{
				yield return null;
			}
			
			if(MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.ObjectType == ApiConstants.ObjectTypes.Card)
			{
				Models.UserCard newCard = resultObject as Models.UserCard;
				DialogManager.OpenDialog_CardDetails(newCard, true, true);
				
				while(MonoSingleton<UIMenuManager>.GetInstance.IsMenuOpen(UIMenuDefinitions.Menu.CombineEvolAnimation))
				{
					yield return null;
				}

				// The evolution voice is keyed by the new card's character id; gadgets play no
				// voice.
				int charaID = newCard.Card.character_id;
				UISoundHelper.VoicePlay(charaID, AudioEnum_Voice.CardEvolution);
			}
			else if(MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.ObjectType == ApiConstants.ObjectTypes.Gadget)
			{
				Models.UserGadget newGadget = resultObject as Models.UserGadget;
				DialogManager.OpenDialog_GadgetDetails(newGadget, true, true);
				
				while(MonoSingleton<UIMenuManager>.GetInstance.IsMenuOpen(UIMenuDefinitions.Menu.CombineEvolAnimation))
				{
					yield return null;
				}
			}
			
			// Leaves the evolution menu once the result's detail dialog has been opened.
			MonoSingleton<UIMenuManager>.GetInstance.Back();
		}
	}
}
