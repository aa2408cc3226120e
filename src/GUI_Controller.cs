/*
 * Runs scene changes, screen fades, music and a global day/night shader tint from one object that
 * persists across loads. Awake keeps the first instance, caches shader property IDs, sets day
 * values and starts music and a fade-in. SwitchScene copies the target scene and transition
 * options onto that instance and runs SwitchSceneIE, which picks the next music, closes a curtain
 * or fades to white, loads through DoSceneSwitch and then reopens. SetMusicFade decides from the
 * target scene, Game_Controller.curLevelIndex and forceMusicFade whether the name-started
 * FadeInMusic or FadeOutMusic runs. After a Clouds switch with every animal healed, ToneDown dims
 * the world to night, and ResetAllTheThings restores day and respawns the characters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_Controller : MonoBehaviour 
{
	/// <summary>
	/// Length in seconds of one FadeTheScreen pass, also reused as the wait and music fade time
	/// around Fade transitions and in ResetAllTheThings.
	/// </summary>
	public float waitFadeTime = 0.74f;
	
	/// <summary>
	/// Every music fade-in in this class ends at musicMinVolume.
	/// </summary>
	public float musicMinVolume = 0.5f;
	public float musicMaxVolume = 0.8f;
	/// <summary>
	/// ToneDown lerps from the day values to the night values; Awake, DoSceneSwitch and
	/// ResetAllTheThings put the day values back.
	/// </summary>
	public Color EnviroNightColor = Color.black;
	public Color EnviroDayColor = Color.white;
	public float ShadowDayAlpha = 0.5f;
	public float ShadowNightAlpha;
	
	/// <summary>
	/// Set by the first Awake that passes its checks; the static SwitchScene works through it.
	/// </summary>
	public static GUI_Controller GUIController;
	public static Camera GUICamera;
	
	/// <summary>
	/// Filled in Awake from the global shader property names and stay 0 before then.
	/// </summary>
	public static int colorTintIndex = 0;
	public static int shadowTintIndex = 0;
	public static int skyTintIndex = 0;
	
	public GameObject RegularGardinPrefab;
	public GameObject StarGardinPrefab;
	public GameObject CloudGardinPrefab;	
	
	public GameObject WhitePlane;
	public Renderer FadePlane;
	public SpriteAnimsHelper LoaderNoColor;
	public SpriteAnimsHelper LoaderColor;
	
	public AudioClip GardinOpenSound;
	public AudioClip GardinCloseSound;
	public AudioSource GUI_SoundSource;	
	public AudioSource Music_SoundSource;
	public AudioSource Music_Intro_SoundSource;
	public AudioSource Music_JingleSource;
	
	public AudioClip WaitingRoomMusic;
	public AudioClip MinigameMusic;
	public AudioClip MinigameMusicIntro;
	public AudioClip Jingle;
	public AudioClip WakerKlocken;
	public AudioClip Snore;
	

    /// <summary>
    /// Fade covers the load with FadePlane and WhitePlane; each other type instantiates a prefab
    /// whose animation has "Close" and "Open" clips.
    /// </summary>
    public enum TransitionType { Fade, Curtain, Stars, Clouds }
	/// <summary>
	/// Set by SwitchScene; read by SwitchSceneIE and by DoSceneSwitch to pick the loader.
	/// </summary>
	protected TransitionType UseTransitionType = TransitionType.Curtain;
	
	/// <summary>
	/// Rate per second for ToneDown, so at 5.0 the night tint is reached in about 0.2 seconds.
	/// </summary>
	public float fadeSpeed = 5.0f;
	public float FinalCamPanTime= 10.0f;
	public float WaitBeforeFade = 2.0f;
	public Animation ResetFlerp;
	
	public GUI_Button_Abstract FlerpHomeButton;
	public GUI_Button_Abstract FlerpRestartButton;
	
	/// <summary>
	/// Target scene name, also compared by SetMusicFade.
	/// </summary>
	protected string newScene;
	
	/// <summary>
	/// When true, SetMusicFade fades in either direction whatever the scene.
	/// </summary>
	protected bool forceMusicFade = false;
	public bool forceFinishGame = false;
	
	// /// Music engine
	bool music_enabled = true;
	
	protected bool useLoader = false;
	/// <summary>
	/// Clip FadeInMusic puts on Music_SoundSource; SetMusicFade lets Snore through even with music
	/// switched off.
	/// </summary>
	private AudioClip NextMusic;
	/// <summary>
	/// When true, FadeInMusic plays MinigameMusicIntro first and schedules the main clip after it.
	/// </summary>
	private bool introMusic = false;
	/// <summary>
	/// Written in a loop, so only the last hidden home button is stored for ResetAllTheThings to
	/// re-enable.
	/// </summary>
	private GUI_Button_Home disabledHomeButton;
	/// <summary>
	/// Null until DoSceneSwitch picks a loader; SpitOutSomeCharactersMate then skips advancing it.
	/// </summary>
	private SpriteAnimsHelper UseThisLoader;
	
	// Use this for initialization
	void Awake ()
	{	
		// A later copy destroys its whole GameObject, so only the first instance survives.
		if(GUIController != null)
		{
			Destroy(this.gameObject);
			return;	
		}
		
		// Returning here leaves GUIController unset, so this object is not registered.
		if(this.camera == null)
		{
			Debug.LogError(this.gameObject.ToString()+" GUI camera has no camera component");
			return;		
		}
		
		colorTintIndex = Shader.PropertyToID("_GlobalColorTint");
		shadowTintIndex = Shader.PropertyToID("_GlobalShadowAlpha");
		skyTintIndex = Shader.PropertyToID("_GlobalSkyAlpha");
		
		Shader.SetGlobalColor(colorTintIndex, EnviroDayColor);
		Shader.SetGlobalFloat(shadowTintIndex, ShadowDayAlpha);
		Shader.SetGlobalFloat(skyTintIndex, 1.0f);
		
		GUIController = this;
		GUICamera = this.camera;
		
		// Keeps the object and its running coroutines alive through LoadLevelAsync, which
		// SwitchSceneIE depends on.
		DontDestroyOnLoad(this.gameObject);
		
		NextMusic = WaitingRoomMusic;
		// Build indices above 3 are treated as minigames.
		if(Application.loadedLevel > 3)
			NextMusic = MinigameMusic;
		
		// A missing key counts as music on.
		music_enabled = PlayerPrefs.GetInt("music_enabled", 1) == 1;
		if(music_enabled)
			StartCoroutine("FadeInMusic", 2.5f);
		
		// Stopping first keeps two screen fades from writing the plane colour at once.
		StopCoroutine("FadeTheScreen");
		StartCoroutine("FadeTheScreen", true);
			
		// Sort the characters if loading out to char select
		if(Application.loadedLevelName == "_CharacterSelect")
			StartCoroutine(SpitOutSomeCharactersMate());
	}
	
	/// <summary>
	/// The subscription exists only while enabled, so the callback never reaches a disabled
	/// instance.
	/// </summary>
	void OnEnable()
	{
		PauseHandler.MusicSettingChangeCallback += ChangeMusicSetting;
	}
	void OnDisable()
	{
		PauseHandler.MusicSettingChangeCallback -= ChangeMusicSetting;
	}
	/// <summary>
	/// Re-reads the preference; turning off stops both sources and both fade coroutines, while
	/// turning on picks music by build index as Awake does and fades in over 1 second, still
	/// honouring the current introMusic flag.
	/// </summary>
	void ChangeMusicSetting()
	{
		// If the music setting has not changed don't do anything
		var value = PlayerPrefs.GetInt("music_enabled", 1) == 1;
		if(music_enabled == value)	return;
		
		// Store the music setting
		music_enabled = value;
		
		// Manage the state transition
		if(!music_enabled)
		{
			Music_SoundSource.Stop();
			Music_Intro_SoundSource.Stop();
			
			// StopCoroutine with a name only stops coroutines started by that name, which is why
			// the fades are started with strings.
			StopCoroutine("FadeInMusic");
			StopCoroutine("FadeOutMusic");
		}
		else
		{
			NextMusic = WaitingRoomMusic;
			if(Application.loadedLevel > 3)
				NextMusic = MinigameMusic;
			StartCoroutine("FadeInMusic", 1.0f);
		}
	}
	
	/// <summary>
	/// Always returns null; the switch runs in SwitchSceneIE. A second call before the first ends
	/// overwrites the stored options.
	/// </summary>
	public static AsyncOperation SwitchScene(string NewScene, TransitionType newTransition, bool forceMusicFade=false, bool useLoader=false)
	{
		if(GUIController!=null)
		{
			GUIController.UseTransitionType = newTransition;
			GUIController.newScene = NewScene;
			GUIController.forceMusicFade = forceMusicFade;
			GUIController.useLoader=useLoader;
		}
		
		GUIController.StartCoroutine(GUIController.SwitchSceneIE());
		
		return null;
	}
	
	/// <summary>
	/// Lerps from 0 to musicMinVolume; with fadeTime 2.5, lparam is 0.4 and at 60 fps t grows by
	/// about 0.0067 a frame, so the fade ends after about 150 frames.
	/// </summary>
	private IEnumerator FadeInMusic(float fadeTime)
	{
		var ms = Music_SoundSource;

		Music_SoundSource.clip = NextMusic;
		Music_SoundSource.volume = 0;
		
		// With an intro, the main source is set straight to musicMinVolume and stopped, and only
		// the intro source is faded.
		if(introMusic)
		{
			Music_SoundSource.volume = musicMinVolume;
			Music_SoundSource.Stop();
			
			ms = Music_Intro_SoundSource;
			
			Music_Intro_SoundSource.clip = MinigameMusicIntro;
			Music_Intro_SoundSource.volume = 0;
			Music_Intro_SoundSource.Play();

			// Starts the main clip on the DSP clock exactly when the intro clip ends.
			Music_SoundSource.PlayScheduled( AudioSettings.dspTime + MinigameMusicIntro.length );
		}
		else Music_SoundSource.Play();
		
		float targetVol = musicMinVolume;
		float vol0 = ms.volume;
		float lparam = 1.0f / fadeTime;
		float lerp = 0.0f;
		
		// Lerp clamps t, so once t passes 1 the volume equals the target and the loop ends; a
		// target of 0 skips the loop.
		while(ms.volume < targetVol)
		{
			lerp += Time.deltaTime * lparam;
			ms.volume = Mathf.Lerp(vol0, targetVol, lerp);
			yield return null;
		}
	}
	
	/// <summary>
	/// Both sources share one t, but only the main source's volume ends the loop.
	/// </summary>
	private IEnumerator FadeOutMusic(float fadeTime)
	{
		float vol0 = Music_SoundSource.volume;
		float vol1 = Music_Intro_SoundSource.volume;
		
		float lparam = 1.0f / fadeTime;
		float lerp = 0.0f;
		
		while(Music_SoundSource.volume > 0)
		{
			lerp += Time.deltaTime * lparam;
			Music_SoundSource.volume = Mathf.Lerp(vol0, 0.0f, lerp);
			Music_Intro_SoundSource.volume = Mathf.Lerp(vol1, 0.0f, lerp);
	
			yield return null;
		}
	}
	
	/// <summary>
	/// Fades in when going to "_CharacterSelect", when the level left is index 3, or when forced;
	/// fades out only when going from an index above 3 to "_CharacterSelect", when leaving index 3,
	/// or when forced. From index 5 to "_CharacterSelect", both directions pass.
	/// </summary>
	private void SetMusicFade(bool fadeIn, float fadeTime)
	{ 
		if(fadeIn)
		{
			// Snore is played even with the music setting off.
			if(NextMusic != Snore && !music_enabled) return;
			if(newScene == "_CharacterSelect" || Game_Controller.curLevelIndex == 3 || forceMusicFade)
			{
				StopCoroutine("FadeOutMusic");
				StartCoroutine("FadeInMusic", fadeTime);	
			}
		}
		else
		{
			// The snore, let through with the music off, is faded out all the same.
			if(Music_SoundSource.clip != Snore && !music_enabled) return;
			if((newScene == "_CharacterSelect" && Game_Controller.curLevelIndex > 3) || Game_Controller.curLevelIndex == 3 || forceMusicFade)
			{
				StopCoroutine("FadeInMusic");
				StartCoroutine("FadeOutMusic", fadeTime);		
			}
		}
	}
	
	/// <summary>
	/// Spawns each character's animal, one frame step and about 0.01 seconds apart, advancing the
	/// loader animation once per character.
	/// </summary>
	private IEnumerator SpitOutSomeCharactersMate()
	{
		var arr = FindObjectsOfType(typeof(CharacterSelect_Character)) as CharacterSelect_Character[];
		
		foreach(var wc in arr)
		{
			if(UseThisLoader) UseThisLoader.AdvanceAnimation(1);
			yield return new WaitForSeconds(0.01f);
			wc.SpawnMyAnimal();
		}
	}

	
	/// <summary>
	/// Loads "_Loader" first, clears TPackManager, then loads the target, with
	/// Game_Controller.isLoading true the whole time. A loader is only shown for
	/// "_CharacterSelect", but the matching one is hidden after any switch.
	/// </summary>
	private IEnumerator DoSceneSwitch()
	{
		Game_Controller.isLoading = true;
		
		AsyncOperation ao = Application.LoadLevelAsync("_Loader");
		yield return ao;
		
		// Clear loaded gfx files
		TPackManager.clear();
		
		if(newScene == "_CharacterSelect")
		{
			if(UseTransitionType == TransitionType.Fade)
			{
				LoaderColor.gameObject.SetActive(true);
				UseThisLoader = LoaderColor;
			}
			else 
			{
				LoaderNoColor.gameObject.SetActive(true);
				UseThisLoader = LoaderNoColor;
			}
		}

		yield return new WaitForSeconds(0.1f);
		
		// Restores day values before the target loads, so a scene after ToneDown does not start
		// dark.
		Shader.SetGlobalColor(colorTintIndex, EnviroDayColor);
		Shader.SetGlobalFloat(shadowTintIndex, ShadowDayAlpha);
		Shader.SetGlobalFloat(skyTintIndex, 1.0f);
		
		ao = Application.LoadLevelAsync(newScene);
		
		yield return ao;
		
		// Waiting here makes the loader stay visible until every animal has spawned.
		if(newScene == "_CharacterSelect")
			yield return StartCoroutine( SpitOutSomeCharactersMate() );

		if(UseTransitionType == TransitionType.Fade)
		{
			LoaderColor.gameObject.SetActive(false);	
		}
		else LoaderNoColor.gameObject.SetActive(false);
		
		Game_Controller.isLoading = false;
	}
	
	/// <summary>
	/// fadeIn true takes the plane's alpha from 1 to 0, false from 0 to 1. It writes
	/// sharedMaterial, so every renderer using that material changes too.
	/// </summary>
	private IEnumerator FadeTheScreen(bool fadeIn)
	{
		float start = 0;
		float end = 1;
		
		if(fadeIn)
		{
			start = 1;
			end = 0;
		}
	
		Color c = Color.white; 
		c.a = start;
		
		FadePlane.gameObject.SetActive(true);
		FadePlane.sharedMaterial.color = c;
		
		// With waitFadeTime 0.74, fTime is about 1.351, so t reaches 1 after about 0.74 seconds.
		float fTime = 1.0f/waitFadeTime;
		float lerp = 0.0f;
		while(lerp < 1.0f)
		{
			lerp = Mathf.Min(1.0f, lerp + Time.deltaTime * fTime);
			c.a = Mathf.Lerp(start, end, lerp);
			FadePlane.sharedMaterial.color = c;
			yield return null;		
		}		
		
		// The plane is hidden even after fading to opaque, so callers show WhitePlane to keep the
		// screen covered.
		FadePlane.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Inputs stay blocked through the whole switch and are only released at the end.
	/// </summary>
	private IEnumerator SwitchSceneIE()
	{	
		// Disable inputs
		VirtualTouch.inputBusy = true;
		
		// Current level
		Game_Controller.curLevelIndex = Application.loadedLevel;
		
		Animation newTransitionAnim = null;
		GameObject newTransition = null;
		
		// Determine what music to fade out in to (or whether there is music or not)
		NextMusic = MinigameMusic;
		introMusic = true;
		// Only these two targets use waiting-room music without an intro; every other target gets
		// minigame music with its intro.
		if(newScene == "_CharacterSelect" || newScene == "_Menu")
		{
			NextMusic = WaitingRoomMusic;
			introMusic = false;
		}
			
		
		// The prefab is parented under this persistent object at a fixed local offset, so the
		// curtain stays through the level load.
		if(UseTransitionType == TransitionType.Clouds) // Cloud Curtains!!!
		{
			newTransition = Instantiate(CloudGardinPrefab, transform.position, transform.rotation) as GameObject;
			newTransition.transform.parent = transform;	
			newTransition.transform.localPosition = new Vector3(0, -5.1f, 2);
			
			newTransitionAnim = newTransition.animation;
		}
		else if( UseTransitionType == TransitionType.Stars ) 
		{
			newTransition = Instantiate(StarGardinPrefab, transform.position, transform.rotation) as GameObject;
			newTransition.transform.parent = transform;	
			newTransition.transform.localPosition = new Vector3(0, -5.1f, 2);
			
			newTransitionAnim = newTransition.animation;
		}
		else if( UseTransitionType == TransitionType.Fade )
		{
			// Fade has no animation, so the flow takes the else branch below.
			newTransitionAnim = null;
		}
		else // Journeys end style Curtains
		{
			newTransition = Instantiate(RegularGardinPrefab, transform.position, transform.rotation) as GameObject;
			newTransition.transform.parent = transform;	
			newTransition.transform.localPosition = new Vector3(0, -5.1f, 2);
			
			newTransitionAnim = newTransition.animation;
		}
		
		// Time of the Close clip already spent fading music; later waits subtract it.
		float waitTime= 0.0f;	
		
		if(newTransitionAnim != null)
		{
			newTransitionAnim.Play("Close");
			if(GUI_SoundSource)
			{
				GUI_SoundSource.clip = GardinCloseSound;
				GUI_SoundSource.Play();
			}
			
			waitTime = 0;
			
			// Stars only dips music to 0.15 over a third of the Close clip and never silences it;
			// a 3-second clip gives waitTime 1 and lparam 1.
			if(UseTransitionType == TransitionType.Stars)
			{	
				if( music_enabled )
				{
					float vol0 = Music_SoundSource.volume;
					float vol1 = Music_Intro_SoundSource.volume;
					
					waitTime = newTransitionAnim.clip.length * 0.333f;
					float lparam = 1.0f / waitTime;
					float lerp = 0.0f;
		
					while(Music_SoundSource.volume > 0.15f)
					{
						lerp = Mathf.Min( 1.0f, lerp + Time.deltaTime * lparam );
						Music_SoundSource.volume = Mathf.Lerp(vol0, 0.15f, lerp);
						Music_Intro_SoundSource.volume = Mathf.Lerp(vol1, 0.15f, lerp);
						yield return null;
					}
				}
				else yield return new WaitForSeconds( waitTime = newTransitionAnim.clip.length * 0.333f );
			}
			else SetMusicFade(false, (newTransitionAnim.clip.length - waitTime));
			
			if(Music_JingleSource)
			{
				Music_JingleSource.clip = Jingle;
				Music_JingleSource.Play();
			}
			
			// Together with the dip, the wait covers the full Close clip.
			yield return new WaitForSeconds(newTransitionAnim.clip.length - waitTime);
			
			VirtualTouch.VTouches = null;
			
			// Other curtains silence both music sources once closed.
			if(UseTransitionType != TransitionType.Stars)
			{
				// Kill current music (not in stars case yet)
				StopCoroutine("FadeOutMusic");
				Music_SoundSource.volume = 0;
				Music_Intro_SoundSource.volume = 0;	
			}
			
			yield return StartCoroutine( DoSceneSwitch() );	// IE
			
			// Short pause after loading before the curtain opens.
			yield return new WaitForSeconds(0.25f);
			newTransitionAnim.Play("Open");
			if(GUI_SoundSource)
			{
				GUI_SoundSource.clip = GardinOpenSound;
				GUI_SoundSource.Play();
			}
			
			// The game counts as done when every HealedAnimal value is true, when HealedAnimal is
			// empty, or when forceFinishGame is set.
			if(UseTransitionType == TransitionType.Clouds)
			{
				// if you're finishing all minigames									
				Game_Controller.gameIsDone = true;
				if(!forceFinishGame)
				{
					foreach(KeyValuePair<string, bool> pair in Game_Controller.HealedAnimal)
						if(!pair.Value)
						{
							Game_Controller.gameIsDone = false;
							break;	
						}
				}
				
				if(Game_Controller.gameIsDone)
				{					
					// stop saying "goodbye" to the child
					GUI_Button_Home[] hbuttons = FindObjectsOfType(typeof(GUI_Button_Home)) as GUI_Button_Home[];
					// Hides every home button except FlerpHomeButton.
					foreach(var hb in hbuttons)
					{
						if(hb != FlerpHomeButton)
						{
							disabledHomeButton = hb;
							hb.gameObject.SetActive(false);
						}
					}
					
					// Snore goes through SetMusicFade below, which lets it play even with music
					// switched off.
					NextMusic = Snore;
					StartCoroutine( ToneDown(newTransitionAnim.clip.length) );
				}
			}
			
			// Stars brings music back to musicMinVolume over half of the clip.
			if(UseTransitionType == TransitionType.Stars)
			{
				if( music_enabled )
				{
					var targetVol = musicMinVolume;
					var vol0 = Music_SoundSource.volume;
					var vol1 = Music_Intro_SoundSource.volume;
					
					waitTime = newTransitionAnim.clip.length * 0.5f;
					var lparam = 1.0f / waitTime;
					var lerp = 0.0f;
					
					while(Music_SoundSource.volume < targetVol)
					{
						lerp = Mathf.Min(lerp + Time.deltaTime * lparam, 1.0f);
			
						Music_SoundSource.volume = Mathf.Lerp(vol0, targetVol, lerp);
						Music_Intro_SoundSource.volume = Mathf.Lerp(vol1, targetVol, lerp);
						
						yield return null;
					}
				}
			}
			else SetMusicFade(true, (newTransitionAnim.clip.length*0.5f - waitTime));

			// For Stars with music on, waitTime is half the clip, so this wait is 0; with music
			// off it is about a sixth of the clip; other curtains wait half the clip.
			yield return new WaitForSeconds(newTransitionAnim.clip.length * 0.5f - waitTime);
		}
		else
		{
			// Fades to white, covers the screen with WhitePlane, loads, uncovers and fades back
			// in, with music fades only when forced.
			if(UseTransitionType == TransitionType.Fade)
			{
				StopCoroutine("FadeTheScreen");	
				StartCoroutine("FadeTheScreen", false);
				if(forceMusicFade) SetMusicFade(false, waitFadeTime);
			
				yield return new WaitForSeconds(waitFadeTime);
			
				if(WhitePlane)
					WhitePlane.SetActive(true);				
				
				yield return StartCoroutine( DoSceneSwitch() );	// IE
			
				yield return new WaitForSeconds(0.25f);
				if(WhitePlane)
					WhitePlane.SetActive(false);				
			
				StopCoroutine("FadeTheScreen");	
				StartCoroutine("FadeTheScreen", true);
				
				if(forceMusicFade) SetMusicFade(true, waitFadeTime);
				
				yield return new WaitForSeconds(waitFadeTime * 0.5f);
			}
			else yield return StartCoroutine( DoSceneSwitch() );	// IE
		}
		
		// Null for Fade, so there is nothing to destroy.
		if(newTransition)
			Destroy(newTransition);
		
		Game_Controller.characterWasSelected = false;
		
		// Enable inputs
		VirtualTouch.inputBusy = false;	
	}
	
	/// <summary>
	/// Starts the camera pan and the reset-button timer, waits WaitBeforeFade, then moves tint and
	/// shadow to night and sky alpha from 1 to 0.
	/// </summary>
	private IEnumerator ToneDown(float waitTime)
	{
		if(Camera.main != null)
		{
			var ccs = Camera.main.GetComponentInChildren<CharacterSelect_Camera>();
			if(ccs)
				ccs.StartCoroutine(ccs.Pan( ccs.WaitingRoomLimits.y, ccs.WaitingRoomLimits.x + 1.6f, FinalCamPanTime, waitTime*0.5f, true ));		
		}
		// The reset buttons enter half a second after the pan time.
		StartCoroutine( ResetFlerpShow(FinalCamPanTime + 0.5f) );
		
		// wait
		yield return new WaitForSeconds(WaitBeforeFade);
		
		// tone me down.
		float lerp = 0;
		while(lerp < 1)
		{
			lerp += Time.deltaTime * fadeSpeed;
			// Clamping makes the last frame write the exact night values.
			lerp = Mathf.Clamp01(lerp);
			Color vColor = Color.Lerp(EnviroDayColor, EnviroNightColor, lerp); 
			Shader.SetGlobalColor(colorTintIndex, vColor);
			
			float shadowAlpha = Mathf.Lerp(ShadowDayAlpha, ShadowNightAlpha, lerp);
			Shader.SetGlobalFloat(shadowTintIndex, shadowAlpha);
			
			Shader.SetGlobalFloat(skyTintIndex, (1.0f-lerp));
			
			yield return null;
		}
	}
	
	/// <summary>
	/// After the enter animation, the buttons refresh their screen positions from their new world
	/// positions.
	/// </summary>
	private IEnumerator ResetFlerpShow(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		ResetFlerp.Play("ResetButtonEnter");
		yield return new WaitForSeconds(ResetFlerp.clip.length);
		if(FlerpHomeButton)
			FlerpHomeButton.UpdateScreenPosFromWorld();
		if(FlerpRestartButton)
			FlerpRestartButton.UpdateScreenPosFromWorld();
	}
	
	public IEnumerator ResetAllTheThings()
	{
		// clear animal healed list
		Game_Controller.HealedAnimal.Clear();
		
		// game is no longer done
		Game_Controller.gameIsDone = false;

		// fade the screen out--
		forceMusicFade = true;
		NextMusic = WaitingRoomMusic;
		
		// forceMusicFade was just set, so the fade-out runs whatever the scene.
		SetMusicFade(false, waitFadeTime);
		StopCoroutine("FadeTheScreen");	
		StartCoroutine("FadeTheScreen", false);
		
		yield return new WaitForSeconds(waitFadeTime);

		// play sleep dream clock thing
		if(WhitePlane)
			WhitePlane.SetActive(true);	
		
		// reset colors
		Shader.SetGlobalColor(colorTintIndex, EnviroDayColor);
		Shader.SetGlobalFloat(shadowTintIndex, ShadowDayAlpha);
		Shader.SetGlobalFloat(skyTintIndex, 1.0f);
		// set gaming state
		Game_Controller.isLoading = true;
		
		// destroy any childrens
		CharacterSelect_Character[] wcs = FindObjectsOfType(typeof(CharacterSelect_Character)) as CharacterSelect_Character[];
		// GetComponentsInChildren includes the character's own transform, so it is skipped, and
		// only the first other transform listed is destroyed.
		foreach(CharacterSelect_Character wc in wcs)
		{
			Transform[] wct = wc.GetComponentsInChildren<Transform>();
			for(int i = 0; i < wct.Length; ++i)
			{
				if(wct[i] != wc.transform)
				{
					Destroy(wct[i].gameObject);
					break;
				}
			}
		}
		
		TPackManager.clear();
		// Frees assets that nothing references any more after the destroys and the clear.
		Resources.UnloadUnusedAssets();
		
		if(Music_JingleSource)
		{
			Music_JingleSource.clip = WakerKlocken;
			Music_JingleSource.Play();
		}
		
		yield return new WaitForSeconds(0.1f);
		
		// re-spawn animals
		LoaderColor.gameObject.SetActive(true);
		// Respawns over the same array as SpitOutSomeCharactersMate does, but always with the
		// colour loader.
		foreach(CharacterSelect_Character wc in wcs)
		{
			LoaderColor.AdvanceAnimation(1);
			yield return new WaitForSeconds(0.01f);
		
			wc.SpawnMyAnimal();
		}
		LoaderColor.gameObject.SetActive(false);
		
		if(disabledHomeButton)
			disabledHomeButton.gameObject.SetActive(true);

		// wait fade in
		yield return new WaitForSeconds(0.75f);
		
		// unset gaming state
		Game_Controller.isLoading = false;
		
		StopCoroutine("FadeTheScreen");	
		StartCoroutine("FadeTheScreen", true);
		
		if(WhitePlane)
			WhitePlane.SetActive(false);	
		
		// NextMusic is WaitingRoomMusic, so this fades that clip in; clearing forceMusicFade
		// afterwards returns later switches to the scene rules.
		SetMusicFade(true, waitFadeTime);
		forceMusicFade = false;
		
		// pan them cameras
		if(Camera.main != null)
		{
			// Pans the character-select camera back within the waiting-room limits over 3 seconds.
			var ccs = Camera.main.GetComponentInChildren<CharacterSelect_Camera>();
			if(ccs)
				ccs.StartCoroutine(ccs.Pan( ccs.WaitingRoomLimits.y, 1.58f, 3.0f, 0.0f, false ));		
		}
		
		yield return new WaitForSeconds(waitFadeTime*0.5f);
		
		// Enable inputs
		VirtualTouch.inputBusy = false;
	}
}
