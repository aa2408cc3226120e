/*
 * Goes to the _Menu scene when a touch finishes. It switches at once with a fade, or, when
 * ResetFlerp is set, after its away animation ends.
 */
using UnityEngine;
using System.Collections;

public class GUI_Button_Home : GUI_Button_Abstract {
	
	/// <summary>
	/// Loads the _Menu level (leaving the game)
	/// </summary>
	
	public Animation ResetFlerp;

	/// <summary>
	/// Points at the enabled button and is cleared again on disable.
	/// </summary>
	public static GUI_Button_Home Instance;

	protected override void OnEnable()
	{
		base.OnEnable ();
		Instance = this;
	}
	
	protected override void OnDisable()
	{
		base.OnDisable ();
		Instance = null;
	}

	public void GoHome()
	{
		if(ResetFlerp)
		{
			StartCoroutine(GoHomeDelayed());
		}
		else if(!Game_Controller.characterWasSelected)
		{
			GUI_Controller.SwitchScene("_Menu", GUI_Controller.TransitionType.Fade);
		}
	}
	
	protected override void NotifyTouchFinish()
	{
		GoHome();
	}

	IEnumerator GoHomeDelayed()
	{
		ResetFlerp.Play("ResetButtonAway");
		
		// Blocks input while the animation plays. This delayed path skips the characterWasSelected
		// check.
		VirtualTouch.inputBusy = true;
		
		// Waits the full clip length before refreshing positions and switching.
		yield return new WaitForSeconds(ResetFlerp.clip.length);
		
		if(GUI_Controller.GUIController.FlerpHomeButton)
		{
			GUI_Controller.GUIController.FlerpHomeButton.UpdateScreenPosFromWorld();
		}
		if(GUI_Controller.GUIController.FlerpRestartButton)
		{
			GUI_Controller.GUIController.FlerpRestartButton.UpdateScreenPosFromWorld();
		}
		
		GUI_Controller.SwitchScene("_Menu", GUI_Controller.TransitionType.Fade, true);
	}
}
