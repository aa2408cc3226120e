using UnityEngine;

public class GUI_Button_Back : GUI_Button_Abstract {
	
	/// <summary>
	/// Returns back to Select Scene
	/// </summary>
	
	public string LoadLevelName;
	public GUI_Controller.TransitionType TransitionType;

	public static GUI_Button_Back Instance;

	protected override void OnEnable()
	{
		base.OnEnable ();
		// Only the most recently enabled back button is reachable through Instance.
		Instance = this;
	}
	
	protected override void OnDisable()
	{
		base.OnDisable ();
		Instance = null;
	}

	/// <summary>
	/// Loads the level named in LoadLevelName.
	/// </summary>
	public void GoBack()
	{
		// Once a character is picked, going back is ignored.
		if(Game_Controller.characterWasSelected)
		{
			return;
		}
		// An empty name leaves the button doing nothing.
		if(LoadLevelName != string.Empty)
		{
			GUI_Controller.SwitchScene(LoadLevelName, TransitionType);
		}
	}
	
	protected override void NotifyTouchFinish()
	{
		GoBack();
	}
}
