/*
 * Turns presses of mouse button 0 on the home screen into either a horizontal swipe or a tap on a
 * model. Update ignores input until the tutorial is finished and while any dialog is open. It also
 * counts how long the button is held and calls OnPointerDown and OnPointerUp. A release is a swipe
 * when it comes before dragConfig.Time seconds and moves further than dragConfig.Distance along x.
 * Otherwise, if the ray hit the same model at press and at release, that model becomes the leader.
 */
using UnityEngine;
 
public class MainUI_HomeTapController : MonoBehaviour
{
	[System.Serializable]
	public class DragConfig
	{
		public float Time = 0.3f;
		public float Distance = 70f;
	}

	[SerializeField]
	DragConfig dragConfig;

	float dragTimer;
	bool isTap;
	Vector2 tapDownPosPosition = Vector2.zero;
	GameObject selectedObject;

	public void OnPointerDown( Vector3 tapPosition )
	{
		//	イベント発動時のマウスの絶対座標を記録
		tapDownPosPosition = tapPosition;
		dragTimer = 0;
		isTap = true;
		selectedObject = GetModelFromRay( tapDownPosPosition );
	}

	public void OnPointerUp( Vector3 tapPosition )
	{
		//	ドラッグ条件に満たされているのかフラグ
		bool isDrag = false;

		Vector2 tapUpPosition = tapPosition;
		// Example with the defaults: a 0.2 s press that ends 100 px to the left is a swipe and
		// calls Move(false); a 0.4 s press is never a swipe.
		if( dragTimer < dragConfig.Time )
		{
			//	2. スワイプ量で振り分け
			float deltaX = tapUpPosition.x - tapDownPosPosition.x;
			if( Mathf.Abs( deltaX ) > dragConfig.Distance)
			{
				//	Axisの値で各所に分散
				if( deltaX < 0 ){	Home3DController.Instance.Move( false );	}
				else{				Home3DController.Instance.Move( true );		}
				//	ドラッグ成功
				isDrag = true;
			}
		}

		if( isDrag == false )
		{
			//	ドラッグじゃない場合、リーダー変更
			GameObject upObject = GetModelFromRay( tapUpPosition );
			if( selectedObject == upObject && selectedObject != null )
			{
				Home3DController.Instance.ChangeLeader( selectedObject );
			}
		}
		//	解除
		isTap = false;
	}

	GameObject GetModelFromRay( Vector3 tapPosition )
	{
		//	レイを飛ばして当たったオブジェクトがあればそのモデルを返す
		GameObject selectobject = null;
		var ray = Camera.main.ScreenPointToRay( tapPosition );
		RaycastHit hit = new RaycastHit();
		if( Physics.Raycast( ray, out hit ) )
		{
			if( hit.collider.gameObject != null )
			{
				// The model is the parent of the hit collider's object, and it counts only if it
				// carries a ModelInfos component.
				if( hit.collider.gameObject.transform.parent != null )
				{
					var targetModel = hit.collider.gameObject.transform.parent.gameObject;
					bool isHitObject = ( targetModel.GetComponent<ModelInfos>() ) ? true : false;
					if( isHitObject )
					{
						selectobject = targetModel;
					}
				}
			}
		}
		return selectobject;
	}

	void Update()
	{
		if( !SimpleSingleton<TutorialManager>.GetInstance.IsFinished ){	return;	}
		if( DialogManager.HasAnyDialogOpen() ){ return; }	//	SW-1418 ダイアログ出てる時入力しない

		{
			//	ドラッグ終始の判定
			if( isTap )
			{
				dragTimer += Time.deltaTime;
			}

			if ( Input.GetMouseButtonDown( 0 ) )
			{
				OnPointerDown( Input.mousePosition );
			}
			else if( Input.GetMouseButtonUp( 0 ) )
			{
				OnPointerUp( Input.mousePosition );
			}
		}
	}
}
