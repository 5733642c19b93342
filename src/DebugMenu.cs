using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Debug-only overlay singleton: holding the lower-left screen zone toggles a paged menu of watcher
/// panels drawn with IMGUI.
/// </summary>
public class DebugMenu : MonoBehaviour {

	public const float NativeScreenWidth = 710.0f;
	public const float NativeScreenHeight = 420.0f;

	public const float NativeScreenPortraitWidth = 400.0f;
	public const float NativeScreenPortraitHeight = 710.0f;

	public const float GUIWidthRatio = 0.4f;

	// time to hold on the invisible screen button to open / close the menu
	public const float TimeBeforeDisplay = 0.5f;
	// Max travel distance of our finger for the open / close input
	public const float LongClickMaxDist = 25.0f;
	// Navigation button (previous / next menu) min height
	public const float MinNavButtonHeight = 50.0f;


	/// <summary>
	/// Index into Viewers; goToNextMenu and goToPreviousMenu wrap it so it stays in 0..Count-1.
	/// </summary>
	private int currentViewer = 0;
	private float switchTimer = 0.0f;
	private bool trySwitchDisplay = false;

	/*! \brief valid position on the screen to make switching menu display / undisplay possible */
	public Rect InvisibleButtonPos = new Rect(0.0f, 0.75f, 0.25f, 0.25f);

	// Debug Values Watcher
	private DebugValuesWatcher valuesWatcher = new DebugValuesWatcher();
	public DebugValuesWatcher ValuesWatcher { get { return valuesWatcher; } }

	// All debug menu layout :
	[HideInInspector]
	public GUIStyle TitleStyle = new GUIStyle();
	[HideInInspector]
	public GUIStyle BigTextStyle = new GUIStyle();

	// possible viewers list :
	private List<ADebugWatcher> Viewers = new List<ADebugWatcher>();

	// returns true if this dbg menu is visible
	public bool IsDisplayed { get; private set; }


	Vector3 initMousePosition = Vector3.zero;

	private void Awake(){

		// kill if not debug build !
		if (!Debug.isDebugBuild){
			// Outside debug builds the whole object is removed, so nothing in this menu runs in
			// release.
			Destroy(gameObject);
			return;
		}

		// singleton process
		if(_instance != null && _instance != this) {
			// A second copy destroys its whole GameObject, not just this component.
			Destroy(this.gameObject);
			return;
		} else {
			_instance = this;
			// DontDestroyOnLoad only works on root objects, so a parented menu lives and dies with
			// its parent's scene.
			if (transform.parent == null)
			{
				// finally make sure that we stay alive forever
				DontDestroyOnLoad(gameObject);
			}
		}

		// Menu title
		TitleStyle.fontStyle = FontStyle.Bold;
		TitleStyle.normal.textColor = Color.white;
		TitleStyle.fontSize = 15;

		// Menu text
		BigTextStyle.normal.textColor = Color.white;
		BigTextStyle.fontSize = 15;

		// calc native screen width
		InvisibleButtonPos.width *= Screen.width;
		InvisibleButtonPos.x *= Screen.width;
		InvisibleButtonPos.height *= Screen.height;
		InvisibleButtonPos.y *= Screen.height;

	}

	/// <summary>
	/// Watchers are created in Start, so Viewers is empty until then; the page order is the order
	/// of these Add calls.
	/// </summary>
	void Start(){
		// init watchers
		Viewers.Add(new GeneralInfosWatcher());
		Viewers.Add(new NetworkDebugWatcher());
		Viewers.Add(new APIWatcher());
		Viewers.Add(new APIItemWatcher());
		Viewers.Add(new TextureInfosWatcher());
		Viewers.Add(new AssetBundleWatcher());
		Viewers.Add(valuesWatcher);
		Viewers.Add(new BattleDebugWatcher());
		Viewers.Add(new ConsoleWatcher());
		for (int i=0; i<Viewers.Count; i++)
			Viewers[i].Awake();
	}

	void OnDestroy () {
		for(int i = 0; i < Viewers.Count; i++) {
			Viewers[i].OnDestroy();
		}
	}

	/// <summary>
	/// OnEndDisplay on the old page always runs before OnBeginDisplay on the new one.
	/// </summary>
	void goToNextMenu(){

		// end current display
		Viewers[currentViewer].OnEndDisplay();

		// next display
		currentViewer++;
		if(currentViewer >= Viewers.Count) {
			currentViewer = 0;
		}

		// begin current display
		Viewers[currentViewer].OnBeginDisplay();

	}

	void goToPreviousMenu(){

		// end current display
		Viewers[currentViewer].OnEndDisplay();

		// previous display
		currentViewer--;
		if(currentViewer < 0) {
			currentViewer = Viewers.Count - 1;
		}

		// begin current display
		Viewers[currentViewer].OnBeginDisplay();

	}


	/*! \brief This method check for the input allowing the player to swith from enabled to disabled the debug menu display */
	private void updateSwitchDisplayed(){

		// Check input start
		if(Input.GetMouseButtonDown(0)) {

			// only if the mouse is in the wanted pos
			if(InvisibleButtonPos.Contains(Input.mousePosition)) {
				trySwitchDisplay = true;
				// Screen pixels with the origin at bottom-left, matching Input.mousePosition and
				// the scaled rectangle.
				initMousePosition = Input.mousePosition;
			}
		}

		// check input while pressed
		if(trySwitchDisplay && Input.GetMouseButton(0)) {

			// our finding is moving too far
			if((initMousePosition - Input.mousePosition).sqrMagnitude > LongClickMaxDist*LongClickMaxDist) {
				// A drag longer than 25 pixels cancels the hold, so scrolling in the corner does
				// not toggle the menu.
				trySwitchDisplay = false;
			}

			// keep on inform us of the time
			switchTimer += Time.unscaledDeltaTime;
			if (switchTimer > TimeBeforeDisplay){

				switchTimer = 0.0f;
				trySwitchDisplay = false;

				// switch state
				IsDisplayed = !IsDisplayed;
				if(IsDisplayed) {
					Viewers[currentViewer].OnBeginDisplay();
				} else {
					Viewers[currentViewer].OnEndDisplay();
				}
			}

		} else {
			// Releasing the press, or a cancelled hold, restarts the hold time from zero.
			switchTimer = 0.0f;
		}

	}

	void Update () {

		// F4, F3 and F2 set game speed to 5x, 1x and 0.5x.
		if (Input.GetKeyDown(KeyCode.F4)){
			Time.timeScale = 5.0f;
		}
		if (Input.GetKeyDown(KeyCode.F3)){
			Time.timeScale = 1.0f;
		}
		if (Input.GetKeyDown(KeyCode.F2)){
			Time.timeScale = 0.5f;
		}

		updateSwitchDisplayed();

		if(IsDisplayed) {
			Viewers[currentViewer].Update();
		}


	}


	void OnGUI(){

		if (IsDisplayed) {

			// check rotation
			bool isPortrait = Screen.width < Screen.height;
			float widthRatio  = Screen.width / ( isPortrait ? NativeScreenHeight  : NativeScreenWidth  );
			float heightRatio = Screen.height / ( isPortrait ? NativeScreenPortraitHeight : NativeScreenHeight );
			
			// apply test for ratio
			GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, new Vector3 (widthRatio, heightRatio, 1));
			
			// Container width calc
			GUILayout.BeginArea(new Rect(0, 0, NativeScreenWidth * GUIWidthRatio, NativeScreenHeight));
			
			GUILayout.BeginHorizontal();
			if(GUILayout.Button("PREV", GUILayout.MinHeight(MinNavButtonHeight))) {
				goToPreviousMenu();
			}
			if(GUILayout.Button("NEXT", GUILayout.MinHeight(MinNavButtonHeight))) {
				goToNextMenu();
			}
			GUILayout.EndHorizontal();

			Viewers[currentViewer].DisplayGUI();
			
			GUILayout.EndArea();
		}
		
	}

	#region Texts and mem usage

	/*! \brief return a formated string for memory size */
	public static string GetStringForMemorySize(uint memorySize) {

		// Decimal units (1000, not 1024), divided with truncation: 1,500,000 gives "1 Mbytes".
		// uint tops out near 4 Gbytes.
		if (memorySize < 1000) {
			return memorySize.ToString() + " bytes";
		}

		if (memorySize < 1000000) {
			uint callSizeK = memorySize / 1000;
			return callSizeK.ToString() + " Kbytes";
		}

		if (memorySize < 1000000000) {
			uint callSizeM = memorySize / 1000000;
			return callSizeM.ToString() + " Mbytes";
		}

		uint callSizeG = memorySize / 1000000000;
		return callSizeG.ToString() + " Gbytes";

	}

	#endregion

	#region singleton

	// Singleton
	static DebugMenu _instance = null;
	public static DebugMenu Instance {
		get {
			if (_instance == null){
				// Lazy access finds a scene instance or makes one; in a non-debug build that new
				// object destroys itself in Awake.
				_instance = FindObjectOfType<DebugMenu>();

				if (_instance == null){
					GameObject bgm = new GameObject("Generated DebugMenu");
					_instance = bgm.AddComponent<DebugMenu>();
				}
			}
			return _instance;
		}
	}

	#endregion singleton

}
