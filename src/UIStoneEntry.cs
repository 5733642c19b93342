/*
 * Shows one stone type with its owned count and selected count, and raises OnTapped with itself
 * when tapped. All Initialize overloads lead to the three-argument one. That overload reloads the
 * icon only when a different, non-null stone arrives, and always updates both counts.
 * LockUseTextType picks the label style for the selected count.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIStoneEntry : MonoBehaviour
{
	/// <summary>
	/// Display cap only; TotalCount keeps the real value.
	/// </summary>
	private readonly int m_max_stone_num = 99999;

	public Models.MasterData_Stone Stone { get; private set; }
	public int SelectedCount { get; private set; }
	public int TotalCount { get; private set; }

	public Text StoneNum;
	public Text StoneSelectedNum;
	public Image StoneIcon;

	public event Action<UIStoneEntry> OnTapped;

	eTextType m_UseTextType = eTextType.NONE;

	public enum eTextType
	{
		NONE = 0,
		CROSS,
		CONSUMPTION,
		NUM,
	}

	bool _isTotalCountVisible = true;
	public bool IsTotalCountVisible
	{
		get
		{
			return this._isTotalCountVisible;
		}
		set
		{
			this._isTotalCountVisible = value;
			// Reapplies the display with the stored TotalCount so the change shows at once.
			this.SetTotalCount( this.TotalCount );
		}
	}

	public void Initialize( Models.MasterData_Stone masterStone, int totalCount )
	{
		this.Initialize( masterStone, totalCount, 0 );
	}

	public void Initialize( Models.MasterData_Stone masterStone, int totalCount, int selectedCount )
	{
		// A null stone keeps the previous Stone and icon, but the counts are still updated.
		if( masterStone != null 
		   && this.Stone != masterStone )
		{
			this.Stone = masterStone;
			this.StoneIcon.sprite = SimpleSingleton<CommonRessourceHolder>.GetInstance.GetStoneIconForStone( masterStone.stone_id );
		}

		this.SetTotalCount( totalCount );
		this.SetSelectedCount( selectedCount );
	}

	public void Initialize( Models.UserStone userStone )
	{
		this.Initialize( userStone.Stone, userStone.num );
	}

	public void Initialize( Models.UserStone userStone, int selectedCount )
	{
		this.Initialize( userStone.Stone, userStone.num, selectedCount );
	}

	void SetTotalCount( int totalCount )
	{
		this.TotalCount = totalCount;

		if( this.IsTotalCountVisible )
		{
			int displayValue = this.TotalCount;
			// Example: 123456 owned shows as 99999.
			if (displayValue > m_max_stone_num)
				displayValue = m_max_stone_num;
			this.StoneNum.text = displayValue.ToString();
			this.StoneNum.gameObject.SetActive( true );
		}
		else
		{
			this.StoneNum.gameObject.SetActive( false );
		}
	}

	public void SetSelectedCount( int selectedCount )
	{
		this.SelectedCount = selectedCount;
		// Zero or less hides the label without changing its text.
		this.StoneSelectedNum.gameObject.SetActive( this.SelectedCount > 0 );
		if( this.SelectedCount > 0 )
		{
			// NONE and CROSS give "x 3" for a count of 3; CONSUMPTION and NUM give the other
			// label.
			if (m_UseTextType == eTextType.NONE || m_UseTextType == eTextType.CROSS)
				this.StoneSelectedNum.text = string.Format ("x {0}", this.SelectedCount.ToString ());
			else
				this.StoneSelectedNum.text = string.Format ("消費数:{0}", this.SelectedCount.ToString ());
		}
	}

	public void OnTap_Entry()
	{
		if( this.OnTapped != null )
		{
			this.OnTapped( this );
		}
	}

	/// <summary>
	/// Affects only later SetSelectedCount calls, so call it before Initialize.
	/// </summary>
	public void LockUseTextType(eTextType type)
	{
		m_UseTextType = type;
	}
}
