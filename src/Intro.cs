using UnityEngine;
using System.Collections;

public class Intro : MonoBehaviour {

	public Texture2D		white;
	
	IEnumerator Start()
	{
		Application.targetFrameRate = 60;
		
		// Register android settings for 2014 integration services
		MelreDor.AndroidSettings.RegisterSetting(new MelreDor.AndroidSettings.ToggleSetting("music_enabled", true));
		MelreDor.AndroidSettings.RegisterSetting(new MelreDor.AndroidSettings.ToggleSetting(MelreDor.Parents.ParentsPrefsKey, false));
		MelreDor.AndroidSettings.RegisterSetting(new MelreDor.AndroidSettings.ToggleSetting(MelreDor.Promo.PromoPrefsKey, false));
		
		// Selecting the right resolution on the intro movie
		string movieFileName = "TelvelixVet_566.mp4";
		
		// Heights above 1200 pick the largest file, 802 to 1200 the middle one, the rest the
		// smallest.
		if(Screen.height > 1200)
		{
			movieFileName = "TelvelixVet_1514.mp4";
		}
		else if(Screen.height > 801)
		{
			movieFileName = "TelvelixVet_1134.mp4";
		}
		
		// A short wait before loading lets the first frame, drawn white by OnGUI, appear.
		yield return new WaitForSeconds(0.1f);
		
		// Start loading _Menu immediately
		AsyncOperation async = Application.LoadLevelAsync("_Menu");
		
		// Init promotion service
		MelreDor.Facade.OnApplicationStart();
		
		if (movieFileName != string.Empty) {
			MelreDor.Facade.PlayIntroMovie(movieFileName);
		}
		
		// Hold on to async
		yield return async;
	}
	
	void OnGUI()
	{
		// Covers the whole screen in white while the menu loads.
		GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), white);
	}
}
