/*
 * Drives a looping nudge of a UI object through its TweenPosition. StartAnimation records the
 * current local position and ping-pongs between it and a point _dist units along the chosen
 * direction, taking _anim_frame per leg. StopAnim rewinds the tween and plays a one-shot return
 * from wherever the object is to the recorded start. EndAnim clears the busy flag when that return
 * finishes. In Update the O key stops the animation and the Q key starts it.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(TweenPosition))]
public class UIAppealAnimation : MonoBehaviour {
	public enum eDirection
	{
		RIGHT,	// 右
		DOWN,	// 下
		LEFT,	// 左
		UP,	// 上
		NUM,
	};

	public enum eAnimationPattern
	{
		APPEAL = 0,	// アピール
		NUM,	// いくつあるか
	};

	/// <summary>
	/// Unit vectors indexed by eDirection, so their order must match the enum; NUM has no entry.
	/// </summary>
	readonly Vector3[] m_dir = new Vector3[]{
		new Vector3(1,0,0),		// 右
		new Vector3(0,-1,0),	// 下
		new Vector3(-1,0,0),	// 左
		new Vector3(0,1,0),		// 上
	};

	public eDirection _dir;	// どの方向に移動するか
	public eAnimationPattern _pattern;	// アニメーションのパターン
	public bool _awake_start = true;	// 有効になった時に処理を開始するか
	public float _anim_frame;	// アニメーションのフレーム
	public float _dist;	// 移動する距離
	bool m_IsMove;	// 動いているかどうか
	bool m_IsAnimation;	// アニメーションが終わっているかどうか
	TweenPosition	m_TweenPosition;
	Vector3 m_StartPosition;	// 初期位置

	// アニメーション中かどうか
	public bool IsANIM{
		get{ return m_IsAnimation; }
	}


	// Update is called once per frame
	void Update () {
		if(Input.GetKeyUp(KeyCode.O))
		{
			StopAnim();
		}else if(Input.GetKeyUp(KeyCode.Q)) {
			StartAnimation();
		}
	}

	public void StopAnim()
	{
		if(m_IsMove == false)	return;
		m_IsMove = false;
		m_TweenPosition.ResetToBeginning ();
		AppealBackAnim();
	}

	// Use this for initialization
	void Start () {
		// 初期化
		m_IsAnimation = false;
		m_IsMove = false;
		m_TweenPosition = this.GetComponent<TweenPosition>();
	
	}
	
	void StartAnimation()
	{
		// m_IsAnimation stays true until the return tween finishes, so a start request during the
		// return is ignored.
		if(m_IsAnimation == true)	return;
		m_IsMove = true;
		m_IsAnimation = true;
		m_StartPosition = this.gameObject.transform.localPosition;
		switch(_pattern)
		{
		case eAnimationPattern.APPEAL:{
			m_TweenPosition.style = UITweener.Style.PingPong;
			StartCoroutine(StartAppealAnimation());
			break;
		}
		}
	}

	IEnumerator StartAppealAnimation()
	{
		AppealAnim();
		while(m_IsMove)
		{
			yield return null;
		}
	}

	public void AppealAnim()
	{
		m_TweenPosition.from = m_StartPosition;
		// Example: with _dir set to DOWN and _dist 20, starting from (0,0,0), the target is
		// (0,-20,0).
		m_TweenPosition.to = m_StartPosition + (m_dir[(int)_dir] * _dist);
		m_TweenPosition.duration = _anim_frame;
		m_TweenPosition.Play(false);
	}

	public void AppealBackAnim()
	{
		m_TweenPosition.style = UITweener.Style.Once;
		m_TweenPosition.from = this.transform.localPosition;
		m_TweenPosition.to = m_StartPosition;
		m_TweenPosition.duration = _anim_frame;
		EventDelegate.Set(
			m_TweenPosition.onFinished,
			EndAnim
			);
		m_TweenPosition.Play(true);
	}

	void EndAnim(){
		m_IsAnimation = false;
	}
}
