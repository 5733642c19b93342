/*
 * Turns a horizontal ScrollRect into paged scrolling. The page count comes from ViewGrid's active
 * children, recounted every Update, and releasing a drag snaps to the nearest page, or one page
 * further on a fast fling. Pages run from 0 to SubDivisions and map to evenly spaced normalized
 * positions. Page changes raise OnChangeCurrSubDivision, and the end of a move that changed the
 * page raises OnFinishScrollChangeCurrentSubDivision. Moves run as a coroutine that disables the
 * ScrollRect while it lerps. Each new move stops the previous one, and optional page icons are
 * created, highlighted and destroyed by the icon methods.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIScrollRectSubDivision : MonoBehaviour
	, IEndDragHandler
{
	/// <summary>
	/// Minimum horizontal ScrollRect speed that pushes the snap one page past the rounded page.
	/// </summary>
	private const float XSpeedForSwitchSubDivision = 100.0f;

	public ScrollRect Target;
	
	// Action indicating the current subdivision index changed.
	public event Action<int> OnChangeCurrSubDivision;
	/// <summary>
	/// Normally 0 to SubDivisions. ClearCache sets it to -1.
	/// </summary>
	public int CurrSubDivision { get; private set; }
	// Action indicating the current subdivision has been animated to / snapped to.
	public event Action<int> OnFinishScrollChangeCurrentSubDivision;
	public event Action<int> OnChangeTotalSubDivision;
	/// <summary>
	/// Highest page index, which is the active child count minus one and never below 0.
	/// </summary>
	public int SubDivisions { get; private set; }
	
	public bool IsDrag { get { return this.m_OnDrag; } }

	// Developer flags.
	private bool UseVelocity2 = true;
	
	private bool m_OnDrag;

	void Awake()
	{
		this.m_OnDrag = false;
	}

	public UnityEngine.UI.GridLayoutGroup ViewGrid;
	public GameObject _page_icon_parents;
	public BannerPageIcon _icon_obj;

	int m_PrevNumber;
	List<BannerPageIcon> m_PageIconList = null;

	public void ClearCache()
	{
		// -1 matches no page, so the next checkSubDivisionChange reports a change even for the
		// same page.
		this.CurrSubDivision = -1;
	}

	void OnEnable()
	{
		// Recounts pages at once so the count is right before the first frame after enabling.
		this.Update();
	}

	void Update()
	{
		int enabledCount = 0;
		for( int i = 0; i < this.ViewGrid.transform.childCount; ++i )
		{
			enabledCount += this.ViewGrid.transform.GetChild( i ).gameObject.activeSelf ? 1 : 0;
		}
		// Example: 4 active children give SubDivisions 3, so pages 0 to 3 sit at 0, 1/3, 2/3 and
		// 1.
		this.SetSubDivisions( enabledCount - 1 );
	}

	public void SetSubDivisions( int subDivisions )
	{
		subDivisions = Mathf.Max( 0, subDivisions );
		if( this.SubDivisions != subDivisions )
		{
			this.SubDivisions = subDivisions;
			if( this.OnChangeTotalSubDivision != null )
			{
				this.OnChangeTotalSubDivision( subDivisions );
			}

			// Keeps the current page inside the new range; a current value of -1 becomes page 0.
			int updateCurrentDivision = Mathf.Clamp( this.CurrSubDivision, 0, this.SubDivisions );
			this.checkSubDivisionChange( updateCurrentDivision );
		}
	}
	
	public void OnDrag(PointerEventData data)
	{
		this.m_OnDrag = true;
		if( this.SubDivisions > 0 )
		{
			// Updates the current page live while dragging, before any snap.
			int subdivisionIndex = this.GetSubdivisionIndexForRatio( this.Target.horizontalNormalizedPosition );
			this.checkSubDivisionChange( subdivisionIndex );
		}
	}
	
	public void OnEndDrag(PointerEventData data)
	{
		this.m_OnDrag = false;
		if( this.SubDivisions > 0 )
		{
			// Snaps to a page on release; with a single page nothing moves.
			this.MoveToTarget();
			SoundManager.PlayCommonSE( Constants.UISEType.Change );
		}
	}

	private bool checkSubDivisionChange( int currentSubDivision )
	{
		bool isChanged = false;
		if( this.CurrSubDivision != currentSubDivision )
		{
			this.CurrSubDivision = currentSubDivision;
			isChanged = true;
			if( this.OnChangeCurrSubDivision != null )
			{
				this.OnChangeCurrSubDivision( currentSubDivision );
			}
		}

		// True only when the index actually changed, which decides whether the finish event fires
		// later.
		return isChanged;
	}
	
	private int GetSubdivisionIndexForRatio( float normalizedRatio )
	{
		int retVal = 0;
		if( this.SubDivisions > 0 )
		{
			float oneDivision = 1.0f / (float)this.SubDivisions;
			// Example: with SubDivisions 3, oneDivision is about 0.333, so ratio 0.45 gives 1.35,
			// which rounds to page 1.
			retVal = Mathf.RoundToInt( normalizedRatio / oneDivision );
				
			if( this.UseVelocity2 && retVal == this.CurrSubDivision )
			{
				Vector2 velocity = this.Target.velocity;
				// A fling moves one page against the sign of the velocity. Example: on page 1 at
				// ratio 0.40 with velocity.x -150, rounding gives 1, so the result becomes 2.
				if( Mathf.Abs( velocity.x ) >= UIScrollRectSubDivision.XSpeedForSwitchSubDivision )
				{
					retVal += ( this.Target.velocity.x > 0.0f ) ? -1 : 1;
				}
			}

			retVal = Mathf.Clamp( retVal, 0, this.SubDivisions );
		}

		return retVal;
	}

	/// <summary>
	/// Example: page 2 with SubDivisions 3 gives about 0.667. With SubDivisions 0 the result is
	/// always 0.
	/// </summary>
	private float GetRatioForSubdivision( int subDivision )
	{
		float retVal = 0.0f;

		if( this.SubDivisions > 0 )
		{
			float oneDivision = 1.0f / (float)this.SubDivisions;
			retVal = (float)subDivision * oneDivision;
		}

		return retVal;
	}

	public void GoToSubDivision( int targetSubDivision )
	{
		this.LaunchMoveProcess( targetSubDivision );
	}

	public void WarpToSubDivision( int targetSubDivision )
	{
		this.StopAllCoroutines();
		
		// When active, the move runs with zero duration: StartCoroutine runs it up to its first
		// yield, so it finishes at once, including icons and the finish event. When inactive, the
		// position is set directly, and no icon change or finish event happens.
		if( this.gameObject.activeInHierarchy )
		{
			this.Update();
			this.StartCoroutine( this.MoveToTarget_IE( targetSubDivision, 0.0f ) );
		}
		else
		{
			this.Update();
			this.Target.horizontalNormalizedPosition = this.GetRatioForSubdivision( targetSubDivision );
			this.checkSubDivisionChange( targetSubDivision );
		}
	}

	public void WarpToTop()
	{
		this.Update();
		this.Target.horizontalNormalizedPosition = 0.0f;
		this.checkSubDivisionChange( 0 );
	}
	
	public void WarpToEnd()
	{
		this.Update();
		this.Target.horizontalNormalizedPosition = 1.0f;
		this.checkSubDivisionChange( this.SubDivisions );
	}

	public void MoveToTarget()
	{
		int targetSubDivision = this.GetSubdivisionIndexForRatio( this.Target.horizontalNormalizedPosition );
		this.LaunchMoveProcess( targetSubDivision );
	}

	public void LaunchMoveProcess( int targetSubDivision )
	{
		this.StopAllCoroutines();
		this.StartCoroutine( this.MoveToTarget_IE( targetSubDivision, 0.2f ) );
	}

	IEnumerator MoveToTarget_IE( int targetSubDivision, float animTime )
	{
		// Disabled so the ScrollRect's own movement doesn't fight the lerp; it is re-enabled at
		// the end.
		this.Target.enabled = false;
		bool isChangedSubDivision = this.checkSubDivisionChange( targetSubDivision );

		float normalizedTarget = this.GetRatioForSubdivision( targetSubDivision );
		normalizedTarget = Mathf.Clamp( normalizedTarget, 0.0f, 1.0f );
		float startingPos = this.Target.horizontalNormalizedPosition;

		float lerpTime = animTime;
		float currTime = 0.0f;

		// If already at the target, the lerp is skipped and only the final steps run.
		if( Mathf.Abs( startingPos - normalizedTarget ) > float.Epsilon )
		{
			while( currTime < lerpTime )
			{
				this.Target.horizontalNormalizedPosition = Mathf.Lerp( startingPos, normalizedTarget, currTime / lerpTime );

				// The loop stops before t reaches 1, so the exact target is assigned after it.
				currTime += Time.deltaTime;
				yield return null;
			}
		}
		// Icons are updated only when both an icon parent and an icon prefab are set.
		if( this._page_icon_parents != null && this._icon_obj != null )
			this.ChangeActiveIcon( targetSubDivision );

		this.Target.horizontalNormalizedPosition = normalizedTarget;

		if( isChangedSubDivision && this.OnFinishScrollChangeCurrentSubDivision != null )
		{
			this.OnFinishScrollChangeCurrentSubDivision( this.CurrSubDivision );
		}

		this.Target.enabled = true;
		yield break;
	}

	void adjustTargetPosition( int targetSubDivision )
	{
		float moveOffset = this.ViewGrid.padding.left * targetSubDivision / SubDivisions;
		this.ViewGrid.transform.localPosition += new Vector3( moveOffset, 0, 0 );
	}

	public void CreatePageIcon( bool active )
	{
		// Icons are appended in order, so the list index matches the page index used by
		// ChangeActiveIcon.
		if (m_PageIconList == null)
			m_PageIconList = new List<BannerPageIcon> ();

		BannerPageIcon icon = GameObject.Instantiate (this._icon_obj);
		icon.Create (active);
		if( this._page_icon_parents != null )
		{
			icon.transform.SetParent( this._page_icon_parents.transform );
		}
		icon.transform.localPosition = Vector3.zero;
		icon.transform.localScale = Vector3.one;

		m_PageIconList.Add (icon);
	}

	public void ChangeActiveIcon( int next )
	{
		// Turns off the last highlighted icon and turns on the next one. Indices beyond the list
		// are skipped, but m_PrevNumber is still updated.
		if( m_PageIconList != null )
		{
			if (m_PrevNumber < m_PageIconList.Count)
				m_PageIconList[m_PrevNumber].ActivePageIcon( false );

			if (next < m_PageIconList.Count)
				m_PageIconList[next].ActivePageIcon( true );
		}

		m_PrevNumber = next;
	}

	public void ReleaseIconList()
	{
		// Destroys each icon's GameObject and empties the list. The list object is kept for later
		// CreatePageIcon calls, and m_PrevNumber is not reset.
		if (m_PageIconList != null) 
		{
			while (m_PageIconList.Count > 0)
			{
				GameObject obj = m_PageIconList[0].gameObject;
				m_PageIconList.Remove (m_PageIconList[0]);
				GameObject.Destroy (obj);
			}
			m_PageIconList.Clear ();
		}
	}
}
