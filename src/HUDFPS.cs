using UnityEngine;

/// <summary>
/// Frame counter shown through a GUIText on the same GameObject; turns itself off in release
/// builds.
/// </summary>
public class HUDFPS : MonoBehaviour {
	
	// Displayed text object
	private GUIText	GUIText;



	// call every <updateInterval> seconds
	public float	updateInterval = 0.2f;
	
	private float	accum;
	private int		frames;
	/// <summary>
	/// Seconds left in the current sampling interval.
	/// </summary>
	private float	timeleft;

	void Start (){

		// init text component
		GUIText = GetComponent<GUIText>();

		// prevent on !debugbuild
		if(!Debug.isDebugBuild){
			gameObject.SetActive(false);
			return;
		}

		// prevent on no component found
		if(GUIText == null){
			enabled = false;
			return;
		}
		timeleft = updateInterval;  
		
	}
	
	void Update (){
		timeleft -= Time.deltaTime;
		// Sums per-frame rates times timeScale, so the figure is the mean of instant rates scaled
		// by game speed, not frames over real time. A frame of 0.02 s at scale 1 adds 50.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 ) {	
			
			// display two fractional digits (f2 format)
			float fps			= accum/frames;
			string displayFPS	= string.Format("{0:F2} FPS", fps);
			GUIText.text		= displayFPS;
			
			// framerate range
			if (fps < 10)
				GUIText.material.color = Color.red;
			else 
				if(fps < 30)
					GUIText.material.color	= Color.yellow;
				else
					GUIText.material.color	= Color.green;
			timeleft	= updateInterval;
			accum		= 0.0f;
			frames		= 0;
		}
	}
}
