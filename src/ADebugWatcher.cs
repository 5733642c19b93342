using UnityEngine;

/// <summary>
/// Base for one debug menu page. DebugMenu calls Awake once, Update and DisplayGUI only while
/// shown, and OnBeginDisplay/OnEndDisplay on page changes.
/// </summary>
public abstract class ADebugWatcher {

	// display data about : 
	public abstract string Title { get; }

	protected const float DebugButtonHeight = 40.0f;
	protected const float DebugButtonWidth = 80.0f;

	// GUI Stylings :
	public GUIStyle BoxStyle = new GUIStyle();
	private Color BoxColor = new Color(0.25f, 0.25f, 0.25f, 0.75f);


	public void DisplayGUI() {
		
		Color currBackupColor = GUI.backgroundColor;
		// The tint applies only to the box background; the old color is restored before the
		// contents are drawn so controls keep theirs.
		GUI.backgroundColor = BoxColor;

		GUILayout.BeginVertical("Box", BoxStyle);
		GUI.backgroundColor = currBackupColor;

		// Display title
		GUILayout.Label(Title, DebugMenu.Instance.TitleStyle);

		// internal component process
		OnDisplayGUI();

		// end box
		GUILayout.EndVertical();

	}

	protected abstract void OnDisplayGUI();
	
	///////////////////////////////////////////////////////////
	// Init methods
	
	public void Awake(){

		// initialize box style
		BoxStyle.normal.background = Texture2D.whiteTexture;

		// internal component process
		OnAwake();

	}
	public virtual void OnDestroy() {
	}

	
	protected virtual void OnAwake(){
	}
	
	// Update
	public void Update(){
		OnUpdate();
	}
	protected virtual void OnUpdate(){
	}
	
	
	/////////////////////////////////////////////////////////
	// Displaying event / Undisplaying ...
	
	// when debug menu is set to display : 
	public virtual void OnBeginDisplay(){
	}
	
	// when debug menu is set to undisplay
	public virtual void OnEndDisplay(){
	}
	
	
	
	
	///////////////////////////////////////////////////////////
	// Default debug gui methodes
	
	// Creates a text field for edit purpose :
	protected void DoValuedTextFieldDisplay(string label, ref int value) {
		
		// prop name
		GUILayout.BeginHorizontal();
		GUILayout.Label(string.Format(" {0} :\t", label), DebugMenu.Instance.BigTextStyle);
		
		// value
		string result = GUILayout.TextField(string.Format("{0}", value));
		// Rebuilt from the int every frame; text that fails to parse, empty text or "-" alone
		// resets the value to 0.
		int resultInt = value;
		bool isIntValue = int.TryParse(result, out resultInt);
		if (isIntValue){
			value = resultInt;
		}
		else {
			value = 0;
		}
		GUILayout.EndHorizontal();
		
	}

	// Creates - / + / SET buttons, returns true when SET is pressed :
	protected bool DoSetValue(ref int currValue, int step, int minValue, int maxValue) {
		
		// - button
		bool result = GUILayout.Button("-", GUILayout.MinWidth(DebugButtonWidth), GUILayout.MaxWidth(DebugButtonWidth), GUILayout.MinHeight(DebugButtonHeight), GUILayout.MaxHeight(DebugButtonHeight));
		if (result){
			currValue -= step;
			if (currValue < minValue){
				currValue = minValue;
			}
		}
		
		// + button
		result = GUILayout.Button("+", GUILayout.MinWidth(DebugButtonWidth), GUILayout.MaxWidth(DebugButtonWidth), GUILayout.MinHeight(DebugButtonHeight), GUILayout.MaxHeight(DebugButtonHeight));
		if (result){
			currValue += step;
			if (currValue > maxValue){
				currValue = maxValue;
			}
		}
		
		// set button
		result = GUILayout.Button("SET", GUILayout.MinWidth(DebugButtonWidth), GUILayout.MaxWidth(DebugButtonWidth), GUILayout.MinHeight(DebugButtonHeight), GUILayout.MaxHeight(DebugButtonHeight));
		return result;
	}
}
