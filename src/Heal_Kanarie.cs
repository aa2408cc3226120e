/*
 * Plays the canary's healing sequence: a correct ice bag stops the dizziness, runs the bump and
 * prick animations, and after IceBag.FinishThis reveals the band-aid. Halfway through the band-aid
 * the face switches to a looking-up blink loop, and a correct band-aid plays the finish and
 * switches to the "_Feeding" scene. The Blink and BlinkLookUp loops are started by name so later
 * steps can stop them.
 */
using UnityEngine;
using System.Collections;

public class Heal_Kanarie : MonoBehaviour {
	public DragDropObject IceBag;
	public ScrubObject_SpriteAnim BandAid;
	
	public SpriteAnimsHelper EyesAnim;
	public SpriteAnimsHelper MouthAnim;
	public GameObject DizzyEyes;
	
	public Animation BodySwayAnim;
	public Animation BulaAnim;
	public Animation PrickAnim;
	
	private Transform EyesTransform;
	private Renderer BulaRend;
	private Vector3 eyesSavePos;
	private Vector3 eyesTargPos;
	
	void Start () {
		// The eye transform and start position are cached only when EyesAnim is assigned; every
		// other handler uses EyesAnim without a null check.
		if(EyesAnim) {
			EyesTransform = EyesAnim.transform; 
			eyesSavePos = EyesTransform.position;
		}
		
		if(MouthAnim) MouthAnim.Play("Dizzy");
		if (IceBag) IceBag.CorrectCallback += IceBagCorrect;
		
		if(BandAid) {
			BandAid.CorrectCallback += BandAidCorrect;
			BandAid.HalfwayCallback += BandAidHalfway;
		}
	}
	
	void IceBagCorrect(float waitTime) {
		StartCoroutine(IceBagCorrectIEN(waitTime));
	}
	
	IEnumerator IceBagCorrectIEN(float waitTime) {
		DizzyEyes.gameObject.SetActive(false);
		BodySwayAnim.CrossFade("BodyStill",0.75f);
		
		EyesAnim.gameObject.SetActive(true);
		EyesAnim.Play("Icebag");
		MouthAnim.Play("Icebag");
		// Blinking starts only once the Icebag eye clip has finished.
		StartCoroutine("Blink", EyesAnim.GetLengthSeconds());
		
		// Reparenting makes the ice bag follow BulaAnim's transform from here on.
		IceBag.transform.parent = BulaAnim.transform;
		
		yield return new WaitForSeconds(0.2f);
		
		audio.Play();
		
		// Subtracting the 0.2 s already waited keeps the total delay at waitTime.
		yield return new WaitForSeconds(waitTime - 0.2f);
		
		BulaAnim.Play();
		PrickAnim.Play();
		// The extra second lets the bump animation settle before FinishBula runs.
		StartCoroutine(FinishBula(BulaAnim.clip.length+1f));
	}
	
	void BandAidHalfway(float waitTime) {
		StartCoroutine(BandAidHalfwayIEN(waitTime));
	}
	
	IEnumerator BandAidHalfwayIEN(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		
		StopCoroutine("Blink");
		
		EyesAnim.Play("LookUp");
		MouthAnim.Play("LookUp");
		
		// BlinkLookUp starts only after the LookUp clip ends, so a blink does not cut it off.
		yield return new WaitForSeconds(EyesAnim.GetLengthSeconds());
		
		StartCoroutine("BlinkLookUp", 0);
	}
	
	IEnumerator BlinkLookUp(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		
		while(true)
		{
			yield return new WaitForSeconds(Random.Range(0.5f,3f));
			EyesAnim.Play("BlinkLookUp");
		}
	}
	
	void BandAidCorrect(float waitTime) {
		StartCoroutine(BandAidCorrectIEN(waitTime));
	}
	
	IEnumerator BandAidCorrectIEN(float waitTime) {
		VirtualTouch.inputBusy = true;
		yield return new WaitForSeconds(waitTime);
		
		// Stops the look-up blinking so it cannot override the Finish eye clip.
		StopCoroutine("BlinkLookUp");
		
		EyesAnim.Play("Finish");
		MouthAnim.Play("Finish");
		
		yield return new WaitForSeconds(0.5f);
		
		audio.Play();
		
		// The scene switches 1.5 s after the face animations begin.
		yield return new WaitForSeconds(1f);
		
		GUI_Controller.SwitchScene ("_Feeding", GUI_Controller.TransitionType.Stars, false, false);
	}
	
	IEnumerator FinishBula(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		
		// FinishThis returns how long to wait before the band-aid appears.
		waitTime = IceBag.FinishThis();
		
		yield return new WaitForSeconds(waitTime);
		
		BandAid.gameObject.SetActive(true);
	}
	
	IEnumerator Blink(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		
		while(true)
		{
			// A gap of 0 s is possible, so blinks can fire on consecutive frames.
			yield return new WaitForSeconds(Random.Range(0f,2.5f));
			EyesAnim.Play("Blink");
		}
	}
}
