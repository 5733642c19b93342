/// <summary>
/// -1 ids and int.MaxValue masks mean that field does not filter.
/// </summary>
public class CardInventory_Filter {
    public int CardID = -1;
    public int CharacterID = -1;
    public int elementFilter = int.MaxValue;
    public int typeFilter = int.MaxValue;

    public void Clear()
    {
        CardID = -1;
        CharacterID = -1;
        elementFilter = int.MaxValue;
        typeFilter = int.MaxValue;
    }

    public bool HasChange( CardInventory_Filter b )
    {
        if( CardID != b.CardID)
        {
            return true;
        }

        if(CharacterID != b.CharacterID)
        {
            return true;
        }

        if (elementFilter != b.elementFilter)
            return true;

        if (typeFilter != b.typeFilter)
            return true;

        return false;
    }

    /// <summary>
    /// Unchanged values leave IsApplied as it is, so an unchanged confirm does not re-sort the
    /// list.
    /// </summary>
    public void Copy(CardInventory_Filter b)
    {
        if (HasChange(b))
        {
            CardID = b.CardID;
            CharacterID = b.CharacterID;
            elementFilter = b.elementFilter;
            typeFilter = b.typeFilter;

            IsApplied = false;
        }
    }

	public bool IsApplied { get; private set; }

	public void SetApplied() {
		IsApplied = true;
	}

    public bool FilterPredicate(UICardEntry cardEntry)
    {
        if (CardID >= 0)
        {
            if (CardID != cardEntry.Card.card_id)
            {
                return false;
            }
        }

        if (CharacterID >= 0)
        {
            if (CharacterID != cardEntry.Card.Card.character_id)
            {
                return false;
            }
        }

        // Because game Card Types might not be consecutive (Starter is 2, for instance) we can't count on 1 << cardEntry.Card.Card.type_id
        // So instead of checking for == we check if the filter is not null, and if (typeFilter & value) is > 0
        if (typeFilter != int.MaxValue && (typeFilter & (1 << cardEntry.Card.Card.type_id)) <= 0)
        {
            return false;
        }

        //Same reason as typeFilter, because we start at 0 we might have elements (ie: 2|4|0) then we get confused. DryadMaiden was the victim (3 = 2|1, element = 4 => 2|4=6)
        if (elementFilter != int.MaxValue && (elementFilter & (1 << cardEntry.Card.element_id)) <= 0)
        {
            return false;
        }

        return true;
    }
}
