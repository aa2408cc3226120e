/*
 * Plays the ResetFlerp away animation when a touch finishes and blocks input for the clip's
 * length. It then refreshes both flerp buttons' screen positions and hands off to the controller's
 * reset coroutine.
 */
using UnityEngine;
using System.Collections;

public class GUI_Button_Reset : GUI_Button_Abstract {

	public Animation ResetFlerp;

	protected override void NotifyTouchFinish()
	{
		// Without ResetFlerp assigned, the touch does nothing.
		if (ResetFlerp)
		{
			StartCoroutine(ResetAllTheThings());
		}
	}

	IEnumerator ResetAllTheThings()
	{
		ResetFlerp.Play("ResetButtonAway");
		
		VirtualTouch.inputBusy = true;

		yield return new WaitForSeconds(ResetFlerp.clip.length);

		if(GUI_Controller.GUIController.FlerpHomeButton)
		{
			GUI_Controller.GUIController.FlerpHomeButton.UpdateScreenPosFromWorld();
		}
		if(GUI_Controller.GUIController.FlerpRestartButton)
		{
			GUI_Controller.GUIController.FlerpRestartButton.UpdateScreenPosFromWorld();
		}

		GUI_Controller.GUIController.StartCoroutine(GUI_Controller.GUIController.ResetAllTheThings());
	}
}
