using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * @ingroup Games
 */
/**
Script for the Cream Tube object in the level. Stores all settings and mechanics relevant to the Cream Tube.
 */
public class CreamTube : Touchable_Abstract
{
	/// Object to shift towards on exit.
	public Transform OutTransform;
	/// Audio to play on level start finish.
    public AudioClip InAudioClip;
	/// Audio to play on object pickup.
	public AudioClip PickAudioClip;
	/// Audio to play on object correct completion.
	public AudioClip OutAudioClip;
	/// Delay for audio to start, in seconds.
	public float inAudioDelay;
	/// Time to move from start to level position, in seconds.
	public float inTime = 0.25f;
	/// Time to move from level to end position, in seconds.
	public float outTime = 0.25f;
	/// Object to spawns that gets the minigame in store. Must have a FrogCream component.
	public GameObject CreamObj;
	/// Mesh to change to when squeezed.
	public Mesh SqueezedMesh;
	/// Spawn position for the FrogCream object.
	public Transform CreamSpawnPos;
	/// Transform to go to, for the FrogCream object.
	public Transform CreamGoTo;
	// Internal state flag.
	private bool busy = true;
	// Transform component.
	private Transform MyTransform;
	// Audio source component.
	private AudioSource MyAudio;
	// In position, based on where it sits in frame.
	private Vector3 inPos;
	// MeshFilter component to be changed.
	private MeshFilter MyMF;
	// The mesh before squeezed.
	private Mesh saveMesh;
	
	/**
	Set the Transform component.
	 */
	void Awake()
	{
		// Store the Transform component.
		MyTransform = transform;
	}
	
	/**
	Parent start, set the Audio component, the In position, as well as set the tap detection box and begin the StartDelay coroutine.
	 */
	protected override void Start()
	{
		// Parent routine.
		base.Start();
		
		// Store the Audio component.
		MyAudio = GetComponentInChildren<AudioSource>();
		
		// Set the MyTransform position as the Out transform position.
		MyTransform.position = OutTransform.position;
		
		// Store the BoxCollider2D component.
		BoxCollider2D col = GetComponentInChildren<BoxCollider2D>();
		
		// Store the In position.
		inPos = MyTransform.position;
		// Set the inPos X as the distance from the right side of the screen.
		inPos.x = Camera.main.ScreenToWorldPoint(Vector3.one * (float)Screen.width).x - col.size.x * 0.5f;
		
		// Set the MyTransform position as the inPos.
		MyTransform.position = inPos;
		
		// Override the touch testing with BoxTest.
		TouchPosTest = new TouchTestDelegate(BoxTest);
		
		// Set the tap detection box position as the collider components center position.
		Vector3 collidePos = MyTransform.TransformPoint(col.center);
		// Set the TestPos as the collidePos in screen coordinates.
		TestPos = Camera.main.WorldToScreenPoint(collidePos);
		
		// Set the position of the world origin in screen coordinates.
		collidePos = Camera.main.ScreenToWorldPoint(Vector3.zero);
		// Set the TestSize by adding the collider components size on top of the origin position, then finding the screen position for all.
		TestSize = Camera.main.WorldToScreenPoint((Vector3)((Vector2)collidePos + col.size * 0.5f));
		
		// Bring back to out transform.
		MyTransform.position = OutTransform.position;
		
		// Destroy the collider component, as it was used for size reference.
		Destroy(col);
		
		// Store the MeshFilter component.
		MyMF = GetComponentInChildren<MeshFilter>();
		// Keep a reference to its current mesh.
		saveMesh = MyMF.sharedMesh;
		
		// Start the StartDelay coroutine.
		StartCoroutine("StartDelay");
	}
	
	/**
	Do the ObjIn coroutine.
	 */
	public void ComeOnIn()
	{
		//Move On
		StartCoroutine("ObjIn");
	}	
	
	/**
	TouchFunc OnTouchBegin. Start the dispensing the FrogCream at this location and begin OutTransform routine.
	 * @param touch VirtualTouch data for interaction side.
	 */
	protected override void OnTouchBegin(VirtualTouch.VTouch touch)
	{
		// Don't allow usage if busy.
		if (busy)
			return;
		
		// A tap can only arrive once busy is false, which ObjIn sets at its end; this stop only
		// matters if ObjIn was started again through ComeOnIn.
		StopCoroutine("ObjIn");
		
		// Play the Pickup audio.
		if (MyAudio != null)
		{
			// Set the PickAudioClip.
			MyAudio.clip = PickAudioClip;
			// Play now.
			MyAudio.Play();
		}
		
		// Move to OutTransform.
		StartCoroutine("ObjOut");
	}
	
	/**
	Move to the InTransform smoothly.
	 */
	IEnumerator ObjIn()
	{
		// Wait a second.
		yield return new WaitForSeconds(0.9f);
		
		// If audio is set.
		if (MyAudio != null)
		{
			// Set the InAudioClip.
			MyAudio.clip = InAudioClip;
			// Play after delay.
			MyAudio.PlayDelayed(inAudioDelay);
		}
		
		// Reset the mesh to the save mesh.
		MyMF.sharedMesh = saveMesh;
		
		// Lerp Smoothing
		Vector3 prevPos = MyTransform.position;
		
		// Eases from the off-screen Out position to inPos; the slide takes inTime seconds after
		// the 0.9-second wait.
		float startTime = Time.time;
		float dur = 0;
		float pctDone = 0;
		while (pctDone < 1)
		{
			dur = Time.time - startTime;
			pctDone = (float)Cubic.EaseOut((double)dur, 0d, 1d, (double)inTime);
			pctDone = Mathf.Min(1, pctDone);
			MyTransform.position = Vector3.Lerp(prevPos, inPos, pctDone);
			yield return null;
		}
		
		// Play the squeeze animation.
		MyMF.animation.Play();
		
		// Allow usage.
		busy = false;
	}
	
	/**
	Wait briefly, then move to the in position.
	 */
	IEnumerator StartDelay()
	{
		// Wait before coming in.
		yield return new WaitForSeconds(0.75f);
		// Move to in position.
		StartCoroutine("ObjIn");
	}	
	
	/**
	Dispense the FrogCream, then move to out transform smoothly over time.
	 */
	IEnumerator ObjOut()
	{
		// Don't allow further usage while exiting.
		busy = true;
		
		// Change the mesh to the squeezed version.
		MyMF.sharedMesh = SqueezedMesh;
		
		// Instantiate the FrogCreamObj.
		GameObject nextCream = Instantiate(CreamObj, CreamSpawnPos.position, Quaternion.identity) as GameObject;
		// If the FrogCream instanced is valid.
		if (nextCream)
		{
			// Keep a reference to the FrogCream component on it.
			FrogCream frogCreamRef = nextCream.GetComponentInChildren<FrogCream>();
			// If the FrogCream component is valid.
			if (frogCreamRef)
			{
				// Set the InTransform for this FrogCream to the CreamGoTo position.
				frogCreamRef.InTransform = CreamGoTo;
				// Set the CreamTube reference to me.
				frogCreamRef.creamTube = this;
				// Set the FrogCream callbacks.
				Heal_Grodilainen.SetCallBacks(frogCreamRef);
			}
		}
		
		// Wait half a second for squeeze visual.
		yield return new WaitForSeconds(0.5f);
		
		// If audio is set.
		if (MyAudio != null)
		{
			// Set the OutAudioClip.
			MyAudio.clip = OutAudioClip;
			// Play with a delay.
			MyAudio.PlayDelayed(inAudioDelay);
		}
		
		// Lerp Smoothing.
		Vector3 prevPos = MyTransform.position;
		
		// The tube ends at OutTransform with busy still true; only a later ObjIn, started through
		// ComeOnIn, makes it tappable again.
		float startTime = Time.time;
		float dur = 0;
		float pctDone = 0;
		while (pctDone < 1)
		{
			dur = Time.time - startTime;
			pctDone = (float)Cubic.EaseIn((double)dur, 0d, 1d, (double)outTime);
			pctDone = Mathf.Min(1, pctDone);
			MyTransform.position = Vector3.Lerp(prevPos, OutTransform.position, pctDone);
			yield return null;
		}
	}
}
