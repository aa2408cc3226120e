/*
 * Runs the frog's idle and blink loops and reacts to the cream being grabbed, released or applied
 * correctly; the final case plays a celebration and then switches to the "_Feeding" scene. Idle
 * and Blink are started by name so GrabCream and FinishCreamIE can stop and restart them with
 * StopCoroutine. The instance stored in Start is the one SetCallBacks wires to the FrogCream
 * events, so SetCallBacks has to run after Start.
 */
using UnityEngine;
using System.Collections;

public class Heal_Grodilainen : MonoBehaviour {
	public SpriteAnimsHelper mouthAnim;
	public Animation stomachAnim;
	public Animation eyesAnim;
	public AudioClip croakFinal;
	public AudioClip croakSmall;
	
	/// <summary>
	/// Set in Start; SetCallBacks reads it, so calling SetCallBacks before any Start has run would
	/// dereference null.
	/// </summary>
	static private Heal_Grodilainen grodilainen;
	
	/// <summary>
	/// Chooses between the satisfied and open blink inside the Blink loop.
	/// </summary>
	private bool isGrabbed = false;
	
	// Use this for initialization
	void Start () {
		grodilainen = this;
		StartCoroutine("Idle",0);
		StartCoroutine("Blink", string.Empty);
	}
	
	public static void SetCallBacks(FrogCream Cream) {
		Cream.CorrectCallback += grodilainen.FinishCream;
		Cream.GrabCallback += grodilainen.GrabCream;
	}
	
	void FinishCream(float waitTime) {
		StartCoroutine(FinishCreamIE(waitTime));
	}
	
	IEnumerator FinishCreamIE(float waitTime) {
		VirtualTouch.inputBusy = true;
		
		yield return new WaitForSeconds(waitTime);
		
		StopCoroutine("Idle");
		StopCoroutine("Blink");
		
		mouthAnim.Play("VeryHappy");
		eyesAnim.Play("BlinkSatisfactionTOBlinkOpen");
		audio.clip = croakFinal;
		audio.Play();
		
		// All three play at once, so the longest one sets how long to wait; e.g. lengths 1.5, 2.0
		// and 1.2 give 2.0.
		waitTime = Mathf.Max(eyesAnim.clip.length, mouthAnim.GetLengthSeconds(), croakFinal.length);
		
		yield return new WaitForSeconds(0.2f);
		
		stomachAnim.gameObject.SetActive(true);
		Destroy(stomachAnim.gameObject, stomachAnim.clip.length);
		
		// Subtracting the earlier 0.2 s keeps the total wait at waitTime, so with 2.0 this waits
		// 1.8 s.
		yield return new WaitForSeconds(waitTime-0.2f);
		
		GUI_Controller.SwitchScene ("_Feeding", GUI_Controller.TransitionType.Stars, false, false);
	}
	
	IEnumerator Blink(string startAnim="")
	{
		// An empty name skips the transition clip, which is how Start begins the loop straight
		// away.
		if(startAnim != string.Empty)
		{
			eyesAnim.Play(startAnim);
			yield return new WaitForSeconds(eyesAnim.clip.length);
		}
		
		while(true)
		{
			// Each blink is spaced by a fresh random 0.5–4 s gap.
			yield return new WaitForSeconds(Random.Range(0.5f,4f));
			
			if(isGrabbed)
				eyesAnim.Play("BlinkSatisfaction");
			else
				eyesAnim.Play("BlinkOpen");
		}
	}
	
	IEnumerator Idle(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		
		while(true)
		{
			mouthAnim.Play("Annoyed");
			audio.clip = croakSmall;
			audio.PlayDelayed(0.333f);
			
			// The annoyed face and croak repeat every 5–12 s until Idle is stopped.
			yield return new WaitForSeconds(Random.Range(5f,12f));
		}
	}
	
	void GrabCream(bool newGrabbed)
	{
		isGrabbed = newGrabbed;
		
		if(isGrabbed)
		{
			StopCoroutine("Idle");
			mouthAnim.Play("Happy");
			
			StopCoroutine("Blink");
			StartCoroutine("Blink","BlinkOpenTOBlinkSatisfaction");
		}
		else
		{
			mouthAnim.Play("HappyToAnnoyed");
			// Delaying Idle by the HappyToAnnoyed length keeps "Annoyed" from cutting that
			// transition short.
			StartCoroutine("Idle",mouthAnim.GetLengthSeconds());
			
			StopCoroutine("Blink");
			StartCoroutine("Blink","BlinkSatisfactionTOBlinkOpen");
		}
	}
}
