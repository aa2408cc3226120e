using UnityEngine;

public class GUI_Button_Play : GUI_Button_Abstract 
{
	// Use this for initialization
	protected override void Start () {
		base.Start ();
		
		//Update doesn't run in Start, so put stuff here that we need to reset, such as new game stuff
		
		Game_Controller.HealedAnimal.Clear ();
		Game_Controller.gameIsDone = false;
		Game_Controller.newGameStarted = true;
		StartCoroutine("BringTheNews", 2);			//we don't want this too early or it might find gameobjects that we are about to delete
		
		GameObject logo = GameObject.Find("Logo");
		if(logo != null)
			logo.SetActive(false);

        showPrompt(true);

    }

    protected override void OnTouchFinish(VirtualTouch.VTouch touch)
    {

        // Touches are ignored while the parental lock is showing.
        if (ParentalLock.visible)
            return;

        base.OnTouchFinish(touch);
    }


	protected override void OnEnable()
	{
		base.OnEnable ();
	}
	
	protected override void OnDisable()
	{
		base.OnDisable ();

        // Hides the prompt whenever this button is disabled, including on scene change.
        showPrompt(false);
    }
	
	System.Collections.IEnumerator BringTheNews(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);		
		// This result is unused; only the wait and ShowGUI matter.
		PauseHandler pauseHandler = FindObjectOfType(typeof(PauseHandler)) as PauseHandler;

		MelreDor.Facade.ShowGUI(true, false);
	}
	
	protected override void NotifyTouchFinish()
	{
		// Input is blocked, pending callbacks and the delayed GUI call are cancelled so nothing
		// appears over the next scene.
		GUI_Controller.SwitchScene("_CharacterSelect", GUI_Controller.TransitionType.Fade,false,true);
		VirtualTouch.inputBusy = true;
		(FindObjectOfType(typeof(PauseHandler)) as PauseHandler).StopCoroutine("DoCallbacks");
		StopCoroutine("BringTheNews");
		MelreDor.Facade.HideGUI(true);
	}

	protected static AndroidJavaObject _activity;
	private bool cross_promotion_enabled = true;

	public void showPrompt(bool show)
	{
		// The activity handle is fetched once and shared across all instances through the static
		// field.
		if(_activity == null) 
		{
			AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.draletra.activity.DraleTraGameActivity");
			
			_activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		}       
		
		
		_activity.Call("showPromptFromUnity", show); 
	}




}
