using UnityEngine;
using System.Collections;

/// <summary>
/// Tells the listeners to read the settings again when the app comes back, since the settings
/// page may have changed them while paused.
/// </summary>
public class PauseHandler : MonoBehaviour
{
	public delegate void MusicSettingChange();
	public static MusicSettingChange MusicSettingChangeCallback;
	
	void OnApplicationPause(bool paused)
	{
		if(!paused)
		{
			//started by name so it can be stopped by name
			StartCoroutine("DoCallbacks");
		}
	}
	
	private IEnumerator DoCallbacks()
	{
		//waits one frame after the resume
		yield return null;
		
		if(MusicSettingChangeCallback != null)
		{
			MusicSettingChangeCallback();
		}
	}
}
