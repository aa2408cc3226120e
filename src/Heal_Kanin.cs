/*
 * Heals the rabbit by counting the Bone objects found at start and treating each one's
 * CorrectCallback as one finished patch. Every patch restarts the Happy face and plays the body
 * interact animation; when the count reaches zero, FinishPatchIEN plays a very happy face, then
 * the UFO animation and sound, and then switches to the "_Feeding" scene. Idle and Happy are
 * started by name so each can stop the other, and Happy restarts Idle when it ends.
 */
using UnityEngine;
using System.Collections;

public class Heal_Kanin : MonoBehaviour {
	public SpriteAnimsHelper MouthAnim;
	public SpriteAnimsHelper LeftEyeAnim;
	public SpriteAnimsHelper RightEyeAnim;
	public SpriteAnimsHelper UfoAnim;

	public AudioClip UfoSound;
	public AudioClip HappySound;
	public float ufoSoundVolume = 1;

	GameObject animal;
	Bone[] MyPatches;
	int patchesAmount;
	
	// Use this for initialization
	void Start () 
	{
		animal = GameObject.Find("kanin");
		
		// Only Bones present when Start runs are counted and subscribed; with none, FinishPatch
		// never fires and the scene never ends.
		MyPatches = FindObjectsOfType(typeof(Bone)) as Bone[];
		for(int i = 0; i < MyPatches.Length; i++)
			MyPatches[i].CorrectCallback += FinishPatch;
		
		patchesAmount = MyPatches.Length;
		
		StartCoroutine("Idle");
	}
	
	void FinishPatch(float waitTime)
	{
		// With three Bones, the third callback brings this to 0 and triggers the finish.
		patchesAmount--;
		StopCoroutine("Idle");
		// Stopping Happy first makes a quick second patch restart the face timing instead of
		// running two Happy loops.
		StopCoroutine("Happy");
		StartCoroutine("Happy",waitTime);
		animal.animation.CrossFade("kaninMinigameInteract", 0.2f);
		// CompleteOthers makes the idle clip wait until the interact clip has finished.
		animal.animation.CrossFadeQueued("kaninMinigameIdle", 0.3f, QueueMode.CompleteOthers);
		
		if(patchesAmount <= 0) {
			StartCoroutine(FinishPatchIEN(waitTime));
		}
	}
	
	IEnumerator FinishPatchIEN(float waitTime) {
		VirtualTouch.inputBusy = true;
		yield return new WaitForSeconds(waitTime);
		
		// Both are stopped again after the wait, since Happy may have restarted Idle or still be
		// running on its own timer and would replace the VeryHappy clips.
		StopCoroutine("Idle");
		StopCoroutine("Happy");
		
		LeftEyeAnim.Play("VeryHappy");
		RightEyeAnim.Play("VeryHappy");
		MouthAnim.Play("VeryHappy");
		audio.clip = HappySound;
		audio.PlayDelayed(0.1f);
		
		// Timing uses the left eye clip as the length for all three face parts.
		yield return new WaitForSeconds(LeftEyeAnim.GetLengthSeconds()+.5f);
		
		audio.clip = UfoSound;
		// The volume changes only for the UFO sound, and the happy sound has already started
		// before this point.
		audio.volume = ufoSoundVolume;
		audio.PlayDelayed(0.175f);
		UfoAnim.Play("Ufo");
		
		yield return new WaitForSeconds(UfoAnim.GetLengthSeconds()+1f);
		
		GUI_Controller.SwitchScene ("_Feeding", GUI_Controller.TransitionType.Stars, false, false);
	}
	
	IEnumerator Idle()
	{
		while(true)
		{
			yield return new WaitForSeconds(Random.Range(0.25f,4f));
			
			if(Random.value < 0.5f)
			{
				LeftEyeAnim.Play("Sniff");
				RightEyeAnim.Play("Sniff");
				MouthAnim.Play("Sniff");
			}
			else
			{
				LeftEyeAnim.Play("Blink");
				RightEyeAnim.Play("Blink");
				MouthAnim.Play("Blink");
			}
		}
	}
	
	IEnumerator Happy(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		
		LeftEyeAnim.Play("Happy");
		RightEyeAnim.Play("Happy");
		MouthAnim.Play("Happy");
		
		// The happy face is held 0.75 s past its clip before the transition back to idle.
		yield return new WaitForSeconds(LeftEyeAnim.GetLengthSeconds() + 0.75f);
		
		LeftEyeAnim.Play("HappyToIdle");
		RightEyeAnim.Play("HappyToIdle");
		MouthAnim.Play("HappyToIdle");
		
		yield return new WaitForSeconds(LeftEyeAnim.GetLengthSeconds());
		StartCoroutine("Idle");
	}
}
