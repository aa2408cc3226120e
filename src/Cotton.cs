using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * @ingroup Games
 */
/**
Script for the Cotton object in the level. Stores all settings and mechanics relevant to the Cotton.
 */
public class Cotton : Touchable_Abstract
{
	/// Object to shift towards on level load.
	public Transform InTransform;
	/// Object to shift towards on exit.
	public Transform OutTransform;
	/// Audio to play on level start.
    public AudioClip InAudioClip;
	/// Audio to play on object pickup.
	public AudioClip[] PickAudioClips;
	/// Audio to play on object correct completion.
	public AudioClip CorrectAudioClip;
	/// Audio to play on object finish.
	public AudioClip FinishAudioClip;
	/// Audio to loop while brushing.
	public AudioClip BrushAudioClip;
	/// Delay for audio to start, in seconds.
	public float inAudioDelay;
	/// Distance to object for it to count as picked, in screenspace units.
	public float sizeToPick = 1.5f;
	/// Time to move from start to level position, in seconds.
	public float inTime = 1.5f;
	/// Time to move from level to end position, in seconds.
	public float outTime = 0.75f;
	/// Multiplier towards pitch and volume for brush audio clip.
	public float swipeSoundTransformSpeed = 5f;
	/// Target color for the Dirt being brushed.
	public Color firstTargetColor;
	/// Secondary Color for half power.
	public Color secondTargetColor;
	/// Whether or not the object is currently being interacted with.
	[HideInInspector]
	public bool isPicked;
	/// Callback to the level once everything is brushed, and waits for audio to finish.
	public delegate void Correct(float waitTime);
	/// Declare that delegate. Used for correct and incorrect callbacks to be passed to the handler.
	public Correct CorrectCallback;
	// Internal state flag.
	private bool busy = false;
	// Audio source component.
	private AudioSource MyAudio;
	// Transform component.
	private Transform MyTransform;
	// Transform from exit position.
	private Vector3 saveLoc;
	// Rotation from exit position.
	private Quaternion saveRot;
	// Previous Dirt positioning for swipe audio modulation.
	private Vector3 prevTouchPos = Vector3.zero;
	// Array of Dirt objects in the scene.
	private DirtSpots[] Dirts;
	// Amount of Dirt objects in the scene.
	private int amountOfDirt;
	// Renderer to change when brushing.
	private Renderer rend;
	// Total brushing power for all Dirt objects combined.
	private float totalPower;
	// Remaining brush power for all Dirt objects combined.
	private float curPower;
	// Override volume.
	private float targVolume;
	// Override pitch.
	private float targPitch;
	// Dictates whether or not the brush audio loop can be overrode with pitch and volume.
	private bool useBrushAudio;
	
	/**
	Find the Dirt objects in the scene and add to the total power, stores initial position and rotation.
	 */
	void Awake()
	{
		// Store the transform component.
		MyTransform = transform;
		// Set the exit position as the object position.
		saveLoc = MyTransform.position;
		// Fallback pose for ResetObjPos when no In transform is set; ObjIn overwrites both once
		// the slide-in ends.
		saveRot = MyTransform.rotation;
		
		// Set the exit position as the In transform, if it's set.
		if (InTransform != null)
		{
			// With an In transform the resting pose is known before the slide-in runs, so a reset
			// during that slide still heads for the level position.
			saveLoc = InTransform.position;
			saveRot = InTransform.rotation;
		}
		
		// Find all DirtSpots objects in the scene.
		Dirts = FindObjectsOfType(typeof(DirtSpots)) as DirtSpots[];
		// Store their amount.
		amountOfDirt = Dirts.Length;
		
		// Add each Dirts power together.
		foreach (DirtSpots dirt in Dirts)
		{
			// Slots can be null here, so they are skipped rather than counted.
			if (dirt != null)
			{
				// totalPower is the sum of every spot's starting power and never changes
				// afterwards; it is the denominator for the colour blend in brushDirts.
				totalPower += dirt.POWERRR;
			}
		}
		
		// Set the current power as the total power.
		curPower = totalPower;
	}

	/**
	Parent Start(), and set up audio components and float overrides. Set the pick distance.
	 */
	protected override void Start()
	{
		// Parent routine.
		base.Start();
		
		// Get the world position of the origin.
		Vector3 originScreenPos = Camera.main.ScreenToWorldPoint(Vector3.zero);
		// Get the screenspace point of the sizeToPick distance, from the origin.
		float testDist = Camera.main.WorldToScreenPoint(originScreenPos + Vector3.right * sizeToPick).x;
		// Set the pick distance squared.
		TestDistSqr = testDist * testDist;
		
		// Find the audio component on this object.
		MyAudio = GetComponentInChildren<AudioSource>();
		// Find the renderer for colors.
		rend = GetComponentInChildren<Renderer>();
		
		// If the In transform is set.
		if (InTransform != null)
		{
			// Start the StartDelay coroutine.
			StartCoroutine("StartDelay");
		}
		
		// If the audio component is set.
		if (MyAudio != null)
		{
			// Set the volume to 1.
			MyAudio.volume = 1;
			// Set the audio clip.
			MyAudio.clip = InAudioClip;
			// Set to not loop.
			MyAudio.loop = false;
			// Start the audio with a delay.
			MyAudio.PlayDelayed(inAudioDelay);
			// Set the brush audio.
			StartCoroutine(SetBrushSound(inAudioDelay));
		}
	}

	/**
	TouchFunc OnTouchBegin. Start the pickup sequence.
	 * @param touch VirtualTouch data for interaction side.
	 */
	protected override void OnTouchBegin(VirtualTouch.VTouch touch)
	{
		// Do not interact further if busy.
		if (busy)
			return;
			
		// Stop if currently moving to the level position.
		StopCoroutine("ObjIn");
		// Set physics to kinematic.
		isPicked = true;
		
		// Set the position with world coordinates
		Vector3 newPos = Camera.main.ScreenToWorldPoint(touch.position);
		// Set the Z distance to the TestDepth to keep physics accurate and keep the object on the same layer.
		newPos.z = TestDepth;
		// Set the new position.
		MyTransform.position = newPos;
		
		// If the audio component is set.
		if (MyAudio != null && PickAudioClips != null && PickAudioClips.Length > 0)
		{
			// Reset volume and pitch.
			MyAudio.volume = 1;
			// A pitch left over from brushing would otherwise also apply to the pickup clip.
			MyAudio.pitch = 1;
			// Set the audio randomly from the clip array.
			MyAudio.clip = PickAudioClips[UnityEngine.Random.Range(0, PickAudioClips.Length)];
			// Set to not loop.
			MyAudio.loop = false;
			// Play this audio.
			MyAudio.Play();
			// Set the brush audio.
			StartCoroutine(SetBrushSound(0));
		}
		
		// Stop moving to the exit position.
		StopCoroutine("ResetObjPos");
	}
	
	/**
	Handler for Normal audio pickup sounds followed by audio for brush usage. Also overrides the pitch and volume control in the Cotton's update functions.
	 * @param extraWaitTime Time to wait to overwrite the pickup sound, if needed.
	 */
	IEnumerator SetBrushSound(float extraWaitTime)
	{	
		// Stop Update overriding audio pitch and volume.
		useBrushAudio = false;
		
		// Set a float for the wait until the clip is done.
		float waitTime = 0;
		
		// If the audio source has a clip set.
		if (MyAudio.clip != null)
		{
			// Get the clip length.
			waitTime = MyAudio.clip.length;
		}
		
		// Wait for the clip, plus any additional time.
		yield return new WaitForSeconds(waitTime + extraWaitTime);
		
		// Set the brush audio clip.
		MyAudio.pitch = 1;
		// Pitch and volume are reset before the clip swap so the brush loop never starts with
		// values left from the previous clip.
		MyAudio.volume = 1;
		MyAudio.clip = BrushAudioClip;
		// Set to looping.
		MyAudio.loop = true;
		// Set the reset pitch and volume.
		MyAudio.pitch = 0.75f;
		// The loop starts silent at the resting pitch; Update then eases it towards targVolume and
		// targPitch, so it is heard only while wiping over dirt.
		MyAudio.volume = 0;
		// Allow Update brush audio control.
		useBrushAudio = true;
	}

	/**
	TouchFunc OnTouchMove. Move this object to finger position as well as brush the objects. Also set the pitch and volume override based on f
	 * @param touch VirtualTouch data for interaction side.
	 */
	protected override void OnTouchMove(VirtualTouch.VTouch touch)
	{
		// Do not interact further if busy.
		if (busy)
			return;
		
		// Set the position with world coordinates
		Vector3 newPos = Camera.main.ScreenToWorldPoint(touch.position);
		// Set the Z distance to the TestDepth to keep physics accurate and keep the object on the same layer.
		newPos.z = TestDepth;
		// Set the new position.
		MyTransform.position = newPos;
		
		// Brush collided Dirt objects.
		brushDirts(touch);
	}

	/**
	TouchFunc OnTouchHold. Turn down the pitch and volume control. Functionality of the object is untouched.
	 * @param touch VirtualTouch data for interaction side.
	 */
	protected override void OnTouchHold(VirtualTouch.VTouch touch)
	{
		// Do not interact further if busy.
		if (busy)
			return;
		
		// Turn off pitch and volume override control.
		targVolume = 0;
		// These targets match the silent resting values set in SetBrushSound, so holding still
		// fades the brush loop out instead of cutting it.
		targPitch = 0.75f;
	}
	
	/**
	Use the brush audio override control values to move the current pitch and volume towards target.
	 */
	void Update()
	{
		// If update has been disabled, return.
		if (!useBrushAudio)
			return;
		
		// If target pitch is lower than the current pitch.
		if (targPitch < MyAudio.pitch)
		{
			// Make the current pitch the target pitch, or the decrease of 1/n 'swipeSoundTransformSpeed' second with delta time, whichever is higher.
			MyAudio.pitch = Mathf.Max(targPitch, MyAudio.pitch - swipeSoundTransformSpeed * Time.deltaTime);
		}
		// Otherwise the target pitch is higher than the current pitch.
		else
		{
			// Make the current pitch the target pitch, or the increase of 1/n 'swipeSoundTransformSpeed' second with delta time, whichever is lower.
			MyAudio.pitch = Mathf.Min(targPitch, MyAudio.pitch + swipeSoundTransformSpeed * Time.deltaTime);
		}
		
		// If target volume is lower than the current volume.
		if (targVolume < MyAudio.volume)
		{
			// Make the current volume the target volume, or the decrease of 1/n 'swipeSoundTransformSpeed' second with delta time, whichever is higher.
			MyAudio.volume = Mathf.Max(targVolume, MyAudio.volume - swipeSoundTransformSpeed * Time.deltaTime);
		}
		// Otherwise the target volume is higher than the current volume.
		else
		{
			// Make the current volume the target volume, or the increase of 1/n 'swipeSoundTransformSpeed' second with delta time, whichever is lower.
			MyAudio.volume = Mathf.Min(targVolume, MyAudio.volume + swipeSoundTransformSpeed * Time.deltaTime);
		}
	}
	
	/**
	Brush dirts based on collision with this object and its intersection with the Dirt objects.
	 * @param touch VirtualTouch data to find movement overall.
	 */
	void brushDirts(VirtualTouch.VTouch touch)
	{
		// This object position.
		Vector3 myPos = MyTransform.position;
		
		// Calculate previous position squared.
		float prevSize = (prevTouchPos - myPos).sqrMagnitude;
		
		// Whether any Dirt object was touched.
		bool hitCotton = false;
		
		// Loop through all Dirt objects.
		foreach (DirtSpots dirt in Dirts)
		{
			// Ensure the Dirt object is valid.
			if (dirt != null)
			{
				// Get the position of this Dirt object.
				Vector3 dirtPos = dirt.transform.position;
				// Set the dirtPos z to myPos z, as we are working in a 2d space.
				dirtPos.z = myPos.z;
				
				// Calculate this cotton posiion squared distance from Dirt object.
				float distOfPos = (myPos - dirtPos).sqrMagnitude;
				
				// If the Dirt objects power is above 0 and this cotton position is within the Dirt spot radius.
				if (dirt.POWERRR > 0 && distOfPos < dirt.radius * dirt.radius)
				{
					// Let the script know that this cotton assets has collided.
					hitCotton = true;
					
					// If the brush audio is in use.
					if(useBrushAudio)
					{
						// Increase the volume with the previous position, clamped between 0 and 1.
						targVolume = Mathf.Clamp01(prevSize * 10);
						// If the volume is under 10%, set it to 0 so no audio plays.
						if (targVolume < 0.10f)
						{
							// Slow swipes give a small prevSize; with the factor 10, any squared
							// step under 0.01 (a step under 0.1 world units) counts as silence.
							targVolume = 0;
						}
						
						// Clamp the pitch between 0.75 and 1.25.
						targPitch = Mathf.Clamp(prevSize * 15, 0.75f, 1.25f);

						// If the audio component is not playing.
						if (!MyAudio.isPlaying)
						{
							// Play the audio clip.
							MyAudio.Play();
						}
					}
					
					// Reduce the current power by the deltaPosition magnitude.
					curPower -= touch.deltaPosition.magnitude;

					// Default target color.
					Color targColor = firstTargetColor;
					// Below the halfway point the blend runs from white to firstTargetColor; past
					// it, from firstTargetColor to secondTargetColor.
					Color targColorSave = Color.white;
					
					// Half way color use, for when the color has been removed by 50%.
					float halfWayPCT = curPower/totalPower; // Percent color.
					// Example: with curPower at 90 of a totalPower of 100, 1 - 0.9 = 0.1 is passed
					// to EaseOut with a duration of 0.25. Once cleaning passes a quarter of the
					// total, the result reaches 1 and the second colour stage applies. curPower
					// can go below zero, so halfWayPCT can turn negative.
					float halfWayLerp = (float)Cubic.EaseOut(1-halfWayPCT, 0, 1, 0.25f); // Percent lerp.

					// Inversion control.
					if (halfWayLerp >= 1)
					{
						// Adjust the percent lerp for the other half.
						halfWayLerp = (float)Cubic.EaseIn(1 - halfWayPCT, 0, 1, 1);
						// Use half way towards target color.
						targColor = secondTargetColor;
						// Inverse the lerp states.
						targColorSave = firstTargetColor;
					}
					
					// Change the material color towards target with the lerp.
					rend.material.color = Color.Lerp(targColorSave, targColor, halfWayLerp);
					
					// Modify the power of the Dirt object with the deltaPosition magnitude. Decrease the power. Check if the power is depleted of the Dirt object is to be removed.
					if (dirt.ModPower(-touch.deltaPosition.magnitude))
					{
						// Destroy the Dirt object.
						Destroy(dirt.gameObject);
						// Decrease the dirt count.
						amountOfDirt--;
						// Break the loop if this item has been depleted of power.
						break;
					}
				}
			}
		}
		
		// Set the pitch and volume control down if the cotton object isn't meeting any Dirt objects.
		if (hitCotton == false)
		{
			// Touching no spot, or only spent ones, fades the brush loop to silence.
			targVolume = 0;
			targPitch = 0.75f;
		}
		
		// Set the previous position as the current mouse position.
		prevTouchPos = myPos;
	}

	/**
	TouchFunc OnTouchFinish. Stop brush holding and pitch/volume control.
	 * @param touch VirtualTouch data for interaction side.
	 */
	protected override void OnTouchFinish(VirtualTouch.VTouch touch)
	{
		// Do not interact further if busy.
		if (busy)
			return;
		
		// Set the object back to dynamic.
		isPicked = false;

		// If the Dirt amount is zero and the Correct callback is set.
		if(amountOfDirt == 0 && CorrectCallback != null)
		{
			// Callback with no wait.
			CorrectCallback(0);
		}
		
		// Set the pitch and volume overrides to zero.
		targVolume = 0;
		// This target pitch is 0, not the 0.75 used elsewhere, so after release Update eases the
		// loop pitch down to zero.
		targPitch = 0;
	}

	/**
	Coroutine for delay before moving to the level position.
	 */
	IEnumerator StartDelay()
	{
		// Fixed 2-second wait before the slide-in; it is independent of inAudioDelay.
		yield return new WaitForSeconds(2);
		StartCoroutine("ObjIn");
	}

	/**
	Move to the level position, calculate the Cubic.EaseOut lerp between the start position and In transform.
	 */
	IEnumerator ObjIn()
	{
		// Start from the current pose, so the slide-in begins wherever the object was placed in
		// the scene.
		Vector3 prevPos = MyTransform.position;
		Quaternion prevRot = MyTransform.rotation;
		
		float startTime = Time.time;
		float dur = 0;
		float pctDone = 0;
		// Finishes only once the eased value reaches 1; an inTime of zero or less depends on how
		// Cubic.EaseOut handles that case.
		while (pctDone < 1)
		{
			dur = Time.time - startTime;
			pctDone = (float)Cubic.EaseOut((double)dur, 0d, 1d, (double)inTime);
			pctDone = Mathf.Min(1, pctDone);
			MyTransform.position = Vector3.Lerp(prevPos, InTransform.position, pctDone);
			MyTransform.rotation = Quaternion.Lerp(prevRot, InTransform.rotation, pctDone);
			yield return null;
		}
		// Saving the arrival pose makes ResetObjPos return to the exact point the slide-in
		// reached.
		saveLoc = MyTransform.position;
		saveRot = MyTransform.rotation;
	}
	
	/**
	Move to the level exit position, calculate the Cubic.EaseIn lerp between the level position and Out transform.
	 */
	IEnumerator ObjOut()
	{
		// Don't allow further usage while exiting.
		busy = true;
		
		// busy stays true until the object is destroyed, so touches are ignored for the rest of
		// the exit.
		Vector3 prevPos = MyTransform.position;
		Quaternion prevRot = MyTransform.rotation;
		
		float startTime = Time.time;
		float dur = 0;
		float pctDone = 0;
		while (pctDone < 1)
		{
			dur = Time.time - startTime;
			pctDone = (float)Cubic.EaseIn((double)dur, 0d, 1d, (double)outTime);
			pctDone = Mathf.Min(1, pctDone);
			MyTransform.position = Vector3.Lerp(prevPos, OutTransform.position, pctDone);
			MyTransform.rotation = Quaternion.Lerp(prevRot, OutTransform.rotation, pctDone);
			yield return null;
		}
		
		// Destroy this object.
		Destroy (gameObject);
	}

	/**
	Move back to the saved position, calculate the Cubic.EaseInOut lerp between the current position and the saved position.
	 */
	IEnumerator ResetObjPos()
	{
		// Only position is eased back; rotation is left as it is.
		Vector3 prevPos = MyTransform.position;
		
		float startTime = Time.time;
		float dur = 0;
		float pctDone = 0;
		while (pctDone < 1)
		{
			dur = Time.time - startTime;
			// The return always takes 0.25 seconds, whatever inTime and outTime are set to.
			pctDone = (float)Cubic.EaseInOut((double)dur, 0d, 1d, 0.25);
			pctDone = Mathf.Min(1, pctDone);
			MyTransform.position = Vector3.Lerp(prevPos, saveLoc, pctDone);
			yield return null;
		}
	}
	
	/**
	Autonomously called for the Cotton being completed. Sets audio and returns outTime.
	 */
	public float FinishThis()
	{
		// If the audio source is set.
		if (MyAudio != null)
		{
			// Reset volume and pitch.
			MyAudio.volume = 1;
			// Volume and pitch may still hold brush-loop values; these are reset before the finish
			// clip plays.
			MyAudio.pitch = 1;
			// Set the FinishAudioClip.
			MyAudio.clip = FinishAudioClip;
			// Set to not loop.
			MyAudio.loop = false;
			// Play this audio after delay.
			MyAudio.PlayDelayed(0.2f);
			// Set the brush audio once the delayed finish clip has played.
			StartCoroutine(SetBrushSound(0.2f));
		}
		
		// If the Out transform is set.
		if (OutTransform != null)
		{
			// Move to the Out transform.
			StartCoroutine(ObjOut());
			// Return the time for the Out transform.
			return outTime;
		}
		// Otherwise, destroy this object automatically.
		Destroy(gameObject);
		
		// No time to wait, return 0.
		return 0f;
	}
	
	/**
	Changes how the touch testing works. Done for the Cotton asset.
	 * @param touch VirtualTouch data to set test position.
	 */
	protected override void MyTouchTest(VirtualTouch.VTouch touch)
	{
		// Set the TestPos to the objects position.
		TestPos = Camera.main.WorldToScreenPoint(MyTransform.position);
		// Do parent MyTouchTest.
		base.MyTouchTest(touch);
	}
}
