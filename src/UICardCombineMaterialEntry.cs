/*
 * One material slot in a combine screen, showing a card, a gadget, a stone or an empty
 * placeholder. The card, gadget and stone views are instantiated from their prefabs into Holder on
 * first use and reused afterwards. Each Initialize overload fills one of them, shows it, and hides
 * the other two and the empty placeholder. Taps on any child view, or on the empty slot through
 * OnTap_EmptySlot, are forwarded as OnTapped with this slot as the argument.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UICardCombineMaterialEntry : MonoBehaviour
{
    public Transform Holder;

    public GameObject EmptySlotObj;

    public UICardEntry CardEntryPrefab;
    public UIGadgetEntry GadgetEntryPrefab;
    public UIStoneEntry StoneEntryPrefab;

    public GameObject Mask;

    private UICardEntry CardEntry;
    private UIGadgetEntry GadgetEntry;
    private UIStoneEntry StoneEntry;

    public GameObject CountContainer;
    public Text CountStaticText;
    public Text CountText;

    public event Action<UICardCombineMaterialEntry> OnTapped;

    /// <summary>
    /// Creates the view at most once, stretches it to fill Holder and wires its tap event at
    /// creation, so reusing it never adds a second subscription.
    /// </summary>
    void generateCardEntry()
    {
        if ( CardEntry == null )
        {
            var obj = GameObject.Instantiate<GameObject>( CardEntryPrefab.gameObject );
            obj.transform.SetParent( Holder , false );
            obj.GetComponent<RectTransform>().Stretch();
            CardEntry = obj.GetComponent<UICardEntry>();
            CardEntry.OnTapped += OnTap_Card;
        }
    }

    void generateGadgetEntry()
    {
        if ( GadgetEntry == null )
        {
            var obj = GameObject.Instantiate<GameObject>( GadgetEntryPrefab.gameObject );
            obj.transform.SetParent( Holder , false );
            obj.GetComponent<RectTransform>().Stretch();
            GadgetEntry = obj.GetComponent<UIGadgetEntry>();
            GadgetEntry.OnTapped += OnTap_Gadget;
        }
    }

    void generateStoneEntry()
    {
        if ( StoneEntry == null )
        {
            var obj = GameObject.Instantiate<GameObject>( StoneEntryPrefab.gameObject );
            obj.transform.SetParent( Holder , false );
            obj.GetComponent<RectTransform>().Stretch();

            StoneEntry = obj.GetComponent<UIStoneEntry>();
            // The stone view's total count is hidden; the slot's own count is set through
            // SetCount.
            StoneEntry.IsTotalCountVisible = false;
            StoneEntry.OnTapped += OnTap_Stone;
        }
    }

    /// <summary>
    /// Null-tolerant toggle, needed because views that were never created are still null when
    /// another overload hides them.
    /// </summary>
    void SetGOActive( GameObject target, bool active )
    {
        if ( target != null )
        {
            target.SetActive( active );
        }
    }

    void SetGOActive<T>( T target , bool active ) where T : MonoBehaviour
    {
        if (target != null)
        {
            SetGOActive(target.gameObject,active);
        }
    }

    /// <summary>
    /// Initialize leaves Mask and CountContainer as they were. A slot reused for new content keeps
    /// its previous mask and count unless Clear, SetMaskVisible or SetCount changes them.
    /// </summary>
    public void Initialize( Models.UserCard card )
    {
        if( CardEntry == null )
        {
            generateCardEntry();
        }

        CardEntry.Initialize( card );

        this.SetGOActive( CardEntry , true );
        this.SetGOActive( GadgetEntry, false );
        this.SetGOActive( StoneEntry , false );
        this.SetGOActive(EmptySlotObj, false);
    }

    public void Initialize( Models.PlayerCharacterModel model)
    {
        if( CardEntry == null )
        {
            generateCardEntry();
        }

        CardEntry.Initialize( model );
        this.SetGOActive(CardEntry, true);
        this.SetGOActive(GadgetEntry, false);
        this.SetGOActive(StoneEntry, false);
        this.SetGOActive(EmptySlotObj, false);
    }

    public void Initialize( Models.UserGadget gadget )
    {
        if( GadgetEntry == null )
        {
            generateGadgetEntry();
        }

        GadgetEntry.Initialize( gadget );

        this.SetGOActive( CardEntry , false );
        this.SetGOActive(GadgetEntry, true);
        this.SetGOActive(StoneEntry, false);
        this.SetGOActive(EmptySlotObj, false);
    }

    public void Initialize( Models.GadgetDataModel gadget )
    {
        if( GadgetEntry == null)
        {
            generateGadgetEntry();
        }

        GadgetEntry.Initialize(gadget);

        this.SetGOActive(CardEntry, false);
        this.SetGOActive(GadgetEntry, true);
        this.SetGOActive(StoneEntry, false);
        this.SetGOActive(EmptySlotObj, false);
    }

    public void Initialize( Models.MasterData_Stone stone , int num )
    {
        if( StoneEntry == null )
        {
            generateStoneEntry();
        }

        StoneEntry.LockUseTextType(UIStoneEntry.eTextType.CROSS);
        StoneEntry.Initialize(stone,0,num);

        this.SetGOActive(CardEntry, false);
        this.SetGOActive(GadgetEntry, false);
        this.SetGOActive(StoneEntry, true);
        this.SetGOActive(EmptySlotObj, false);
    }

    /// <summary>
    /// Writes count in the given color and shows its container; Clear is the only method here that
    /// hides it again.
    /// </summary>
    public void SetCount( int count , Color color )
    {
        CountText.text = count.ToString();
        CountText.color = color;
        CountContainer.SetActiveSafe( true );
    }

    /// <summary>
    /// Returns the slot to its empty state: content views hidden, placeholder shown, mask and count
    /// hidden.
    /// </summary>
    public void Clear()
    {
        this.SetGOActive(CardEntry, false);
        this.SetGOActive(GadgetEntry, false);
        this.SetGOActive(StoneEntry, false);
        this.SetGOActive(EmptySlotObj, true);
        this.SetGOActive( Mask , false );
        this.SetGOActive( CountContainer , false );
    }

    public void SetMaskVisible( bool visible )
    {
        this.SetGOActive( Mask , visible );
    }

    /// <summary>
    /// Every tap path ends here, so subscribers get the same event whatever the slot is showing.
    /// Nothing is raised when there is no subscriber.
    /// </summary>
    void DoTappedEvent()
    {
        if ( OnTapped != null )
        {
            OnTapped( this );
        }
    }

    public void OnTap_EmptySlot()
    {
        DoTappedEvent();
    }

    void OnTap_Card( UICardEntry cardEntry )
    {
        DoTappedEvent();
    }

    void OnTap_Stone(UIStoneEntry stoneEntry)
    {
        DoTappedEvent();
    }

    void OnTap_Gadget( UIGadgetEntry gadgetEntry )
    {
        DoTappedEvent();
    }
}
