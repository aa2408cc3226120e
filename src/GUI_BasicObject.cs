using UnityEngine;

public class GUI_BasicObject : GUI_Element {

	/// <summary>
	/// Setting up the GUI image to show up on screen
	/// </summary>
	protected override void Start () {

		base.Start();
				
		// Clearing both tests keeps this image from reacting to touches.
		TouchPosTest = null;
		TouchDepthTest = null;
	}
}
