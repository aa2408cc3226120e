using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base for tappable buttons: plays appear, press, release and cancel clips and sounds, and leaves
/// the press report to NotifyTouchFinish in subclasses.
/// </summary>
public abstract class GUI_Button_Abstract : GUI_Element
{
	public AudioClip	AppearSound;
	public AudioClip	TouchSound;
	public AudioClip	ReleaseSound;
	
	public Animation	MyAnimationComponent;
	public AnimationClip	ButtonAppearClip;
	public AnimationClip	ButtonIdleClip;
	public AnimationClip	TouchBeginClip;
	public AnimationClip	TouchFinishClip;
	public AnimationClip	TouchCancelClip;
	public float activateDelay = 0;
	
	bool busy = false;
	
	protected AudioSource	MyAudio;
	public bool DeferNotify = true;
	
	public float ButtonAnimationCrossfadeTime = 0.15f;
	
	//Initialize references to sibling components, set animations on their proper channels, and cache references to common elements
	void Awake()
	{
		// Turns the delay into an absolute time, so touches are ignored until that many seconds
		// after Awake; zero only blocks the frame Awake ran in.
		activateDelay += Time.time;
		
		//Animation setup
		if(MyAnimationComponent == null)
		{
			MyAnimationComponent = GetComponentInChildren<Animation>();
		}
		if(MyAnimationComponent == null)
		{
			gameObject.AddComponent<Animation>();
			// Reads the legacy animation shortcut, which finds the component just added on this
			// object.
			MyAnimationComponent = animation;
		}
		
		//gather assigned animations into MyAnimationComponent
		MyAnimationComponent.playAutomatically = false;
		
		//strip old animation
		List<AnimationClip> oldClips = new List<AnimationClip>();
		foreach(AnimationState searchClip in MyAnimationComponent)
		{
			oldClips.Add(searchClip.clip);
		}
		foreach(AnimationClip oldClip in oldClips)
		{
			// Clears any clips already on the component so only the assigned clips are played,
			// each under its own clip name.
			MyAnimationComponent.RemoveClip(oldClip);
		}
		
		if(ButtonAppearClip != null)
		{
			MyAnimationComponent.AddClip(ButtonAppearClip, ButtonAppearClip.name);
		}
		if(ButtonIdleClip != null)
		{
			MyAnimationComponent.AddClip(ButtonIdleClip, ButtonIdleClip.name);
		}
		
		if(TouchBeginClip != null)
		{
			MyAnimationComponent.AddClip(TouchBeginClip, TouchBeginClip.name);
		}
		
		if(TouchFinishClip != null)
		{
			MyAnimationComponent.AddClip(TouchFinishClip, TouchFinishClip.name);
		}
		if(TouchCancelClip != null)
		{
			MyAnimationComponent.AddClip(TouchCancelClip, TouchCancelClip.name);
		}
		
		
		//Audio setup
		MyAudio = audio;
		if(MyAudio == null)
		{
			MyAudio = gameObject.AddComponent<AudioSource>();
		}
		MyAudio.playOnAwake = false;
		
	}
	
	//Starting behaviors
	protected override void OnEnable ()
	{
		base.OnEnable();
		
		//play appear animation, and then ready-up animation by default
		if(MyAnimationComponent != null && ButtonAppearClip != null)
		{
			MyAnimationComponent.Play(ButtonAppearClip.name);
			if(ButtonIdleClip != null)
			{
				MyAnimationComponent.PlayQueued(ButtonIdleClip.name);
			}
		}
		else
		{
			// Without an appear clip, the button is posed at the end of the cancel clip, its
			// resting look.
			RestoreButtonAnimState();
		}
		
		MyAudio.clip = AppearSound;
		MyAudio.Play();
	}
	//Shutting down behaviors
	protected override void OnDisable()
	{
		base.OnDisable();
		// Stops any pending deferred report so the coroutine does not finish after disable, and
		// frees the button for touches once it is enabled again.
		StopCoroutine("DeferredNotify");
		busy = false;
	}
	
	public void RestoreButtonAnimState()
	{
		if(MyAnimationComponent != null && TouchCancelClip != null)
		{
			MyAnimationComponent[TouchCancelClip.name].enabled = true;
			// Parks the cancel clip at its last frame, so the button shows its released pose
			// without playing the clip.
			MyAnimationComponent[TouchCancelClip.name].normalizedTime = 1;
		}
	}
	
	//Virtualized input behavior
	protected override void OnTouchBegin(VirtualTouch.VTouch touch)
	{
		//check flags and stuff
		if(busy) return;
		// Touches are ignored until the start time set in Awake has passed.
		if(activateDelay >= Time.time) return;
		
		//update visual cues for player's button touch state
		if(MyAnimationComponent != null && TouchBeginClip != null)
		{
			MyAnimationComponent.CrossFade(TouchBeginClip.name, ButtonAnimationCrossfadeTime);
		}
		
		NotifyTouchBegin();
		
		MyAudio.clip = TouchSound;
		MyAudio.Play();
	}
	protected override void OnTouchFinish(VirtualTouch.VTouch touch)
	{
		//check flags and stuff
		if(busy) return;
		// The same guard as on touch begin, so a press that began too early cannot report on
		// release.
		if(activateDelay >= Time.time) return;
		
		bool cancelTouch = false;
		// A release outside the button's area cancels the press: box bounds for box colliders,
		// radius from the on-screen centre otherwise.
		if(rectCollider)
		{
			if(!BoxTest(touch))
			{
				if(MyAnimationComponent != null && TouchCancelClip != null)
				{
					MyAnimationComponent.CrossFade(TouchCancelClip.name, ButtonAnimationCrossfadeTime);
				}
				
				cancelTouch = true;
			}
		}
		else
		{
			float touchDistSqr = (touch.position - onScreenPos).sqrMagnitude;
			if(touchDistSqr > onScreenRadiusSqr)
			{
				if(MyAnimationComponent != null && TouchCancelClip != null)
				{
					MyAnimationComponent.CrossFade(TouchCancelClip.name, ButtonAnimationCrossfadeTime);
				}
				
				cancelTouch = true;
			}
		}
		
		if(!cancelTouch)
		{
			// Stays set until the press is reported, so new touches are ignored while a deferred
			// report is pending.
			busy = true;
			
			if(DeferNotify && MyAnimationComponent != null && TouchFinishClip != null)
			{
				//delay notification until the finish animation has had time to play
				MyAnimationComponent.CrossFade(TouchFinishClip.name, ButtonAnimationCrossfadeTime);
				
				// Started by name so OnDisable can stop it by name. The wait equals the crossfade
				// time, not the length of the finish clip.
				StartCoroutine("DeferredNotify", ButtonAnimationCrossfadeTime);
			}
			else
			{
				NotifyTouchFinish();
				busy = false;
			}
			
			//play sounds
			if(ReleaseSound != null)
			{
				MyAudio.clip = ReleaseSound;
				MyAudio.Play();
			}
		}
	}
	
	private IEnumerator DeferredNotify(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		
		NotifyTouchFinish();
		busy = false;
	}
	
	//parse per-object extensions
	protected abstract void NotifyTouchFinish();
	protected virtual void NotifyTouchBegin(){}
	
	//and recalculate onscreen position based on current world position
	public override void UpdateScreenPosFromWorld()
	{
		if(MyAnimationComponent)
		{
			// Measures from the animated object when there is one, so the hit point follows the
			// animated graphic.
			onScreenPos = GUIcam.WorldToScreenPoint(MyAnimationComponent.transform.position + inWorldOffset);
		}
		else
		{
			base.UpdateScreenPosFromWorld();
		}
		
		TestPos = onScreenPos;
	}
}
