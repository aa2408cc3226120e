/*
 * Runs a pull-the-gum minigame on a bird. A touch shows the gum, and dragging stretches it from
 * its root joint toward the finger. Pulling past distToPull counts a step: it swaps which
 * BigGumParts piece is shown, lifts the bird by the matching offset, and plays splats and a chirp.
 * Releasing early springs the gum back while gumBusy blocks input. When stepsToFinish reaches
 * zero, the bird flies off and the scene switches to feeding.
 */
using UnityEngine;
using System.Collections;

public class Heal_Undulat : Touchable_Abstract {
	
	public GameObject TuggummiObj;
	public Transform BirdTransform;
	public Transform TuggummiRootJoint;
	public Transform TuggummiSpetsJoint;
	public Transform TuggummiGrabSpot;
	public Transform TuggummiScaleJoint;
	
	public GameObject[] BigGumParts;
	
	public float[] birdHeighOffsets;
	
	public ParticleSystem GumParticle;
	public ParticleSystem GumSplats;
	
	public Animation BirdAnim;
	public Animation GumAnim;
	
	public AudioClip GumPick;
	public AudioClip GumSound;
	public AudioClip[] Chirps;
	public AudioClip ChirpLong;
	
	
	public float sizeToPick = 2f;
	float distToPull;
	
	Vector3 TuggummiSpetsLocalStartPos;
	public int stepsToFinish = 5;
	
	bool grabbed;
	
	bool gumBusy;
	
	float gumSpetsOffset = 0.1f;
	
	
	Vector3 birdSavePos;
	// Use this for initialization
	protected override void Start () {
		base.Start();
		
		
		// Projects the bottom-left screen corner into the world, shifts it sizeToPick units right
		// and takes its screen x, giving that length in pixels; the value is then squared.
		TestDistSqr = (Camera.main.WorldToScreenPoint(Camera.main.ScreenToWorldPoint(Vector3.zero) + Vector3.right *sizeToPick).x);
		TestDistSqr = TestDistSqr * TestDistSqr;
		
		TestPos = Camera.main.WorldToScreenPoint(TuggummiGrabSpot.position);
		
		// 21% of screen height turned into a world length from the bottom edge; it serves as the
		// pull length needed to count as a success.
		distToPull = Camera.main.ScreenToWorldPoint(Vector3.up * (float)Screen.height*0.21f).y - Camera.main.ScreenToWorldPoint(Vector3.zero).y;
		
		// Saved so TuggummiGoBack can return the tip here.
		TuggummiSpetsLocalStartPos = TuggummiSpetsJoint.localPosition;
		
		
		TuggummiObj.SetActive(false);
		
		birdSavePos = BirdTransform.position;
	}
	
	
	
	void MoveTuggummi(Vector3 pos){
		pos.z = TuggummiGrabSpot.position.z;
		Vector3 dir = pos - TuggummiRootJoint.position;
		TuggummiRootJoint.rotation = Quaternion.LookRotation(dir, Vector3.Cross(dir, Vector3.back));
		
		Vector3 spetsPos = pos;
		spetsPos.z = TuggummiSpetsJoint.position.z;
		TuggummiSpetsJoint.position = spetsPos;
		
		float dist = dir.sqrMagnitude;
		float pullSqr = distToPull * distToPull;
		// Both joints shrink as the squared pull grows: at half of distToPull, dist/pullSqr is
		// 0.25, giving 0.75 for the band and 0.9375 for the tip.
		TuggummiScaleJoint.localScale = Vector3.one * ( 1f - (dist/pullSqr));
		TuggummiSpetsJoint.localScale = Vector3.one * ( 1f - (dist/pullSqr*0.25f));
		
		if(dir.sqrMagnitude >= distToPull * distToPull){
			Success();
		}
	}
	
	protected override void OnTouchBegin(VirtualTouch.VTouch touch) {
		
		if(gumBusy){
			return;
		}
		
		grabbed = true;
		TuggummiObj.SetActive(true);
		Vector3 pos = Camera.main.ScreenToWorldPoint(touch.position);
		GumAnim.Play("Select");
		BirdAnim.Play("Select");
		
		// Started by name so the last Success can stop it.
		StartCoroutine("PlayIdle", GumAnim["Select"].length);
		audio.pitch = 0.6f;
		audio.clip = GumPick;
		audio.Play();
		
		MoveTuggummi(pos);
	}
	
	protected override void OnTouchMove(VirtualTouch.VTouch touch) {
		
		if(gumBusy){
			return;
		}
		
		if(!grabbed){
			return;
		}
		
		Vector3 pos = Camera.main.ScreenToWorldPoint(touch.position);
		MoveTuggummi(pos);
	}
	
	IEnumerator PlayIdle(float waitTime){
		yield return new WaitForSeconds(waitTime);
		GumAnim.Play("Idle");
		BirdAnim.Play("Idle");
	}
	
	
	IEnumerator Chirp(float waitTime){
		yield return new WaitForSeconds(waitTime);
		audio.pitch = 1f;
		// Reads stepsToFinish after Success has decremented it: with 5 steps it uses indices 4
		// down to 0, so Chirps needs one entry per step.
		audio.clip = Chirps[stepsToFinish];
		audio.Play();
	}
	
	
	void Success(){
		
		// With 5 steps, the first success hides part 4 and shows part 3. The last one (1 to 0)
		// hides and shows nothing, so part 0 stays visible.
		if(stepsToFinish > 1){
			BigGumParts[stepsToFinish - 1].SetActive(false);
		}
		stepsToFinish--;
		
		if(stepsToFinish > 0){
			BigGumParts[stepsToFinish - 1].SetActive(true);
			GumAnim.Play("Select");
			BirdAnim.Play("Select");
			StartCoroutine("PlayIdle", GumAnim["Select"].length);
			Vector3 birdPos = birdSavePos;
			// birdHeighOffsets is indexed like BigGumParts, by the new step count minus one.
			birdPos.y += birdHeighOffsets[stepsToFinish - 1];
			BirdTransform.position = birdPos;
		}
		// Ends the current drag, since OnTouchMove ignores moves until a new touch begins.
		grabbed = false;
		GumSplats.transform.rotation = TuggummiRootJoint.rotation;
		Vector3 splatPos = TuggummiRootJoint.position;
		splatPos.z = -1f;
		GumSplats.transform.position = splatPos;
		GumParticle.transform.rotation = TuggummiRootJoint.rotation;
		splatPos = TuggummiSpetsJoint.position;
		splatPos.z = -1f;
		GumParticle.transform.position = splatPos;
		TuggummiObj.SetActive(false);
		GumSplats.Play();
		GumParticle.Play();
		audio.pitch = 1f;
		audio.clip = GumSound;
		audio.Play();
		
		StartCoroutine(Chirp(audio.clip.length));
		
		if(stepsToFinish <= 0){
			StopCoroutine("PlayIdle");
			StartCoroutine(FinishScene());
		}
	}
	
	protected override void OnTouchFinish(VirtualTouch.VTouch touch) {
		if(gumBusy){
			return;
		}
		
		if(!grabbed){
			return;
		}
		
		StartCoroutine(TuggummiGoBack());
		grabbed = false;
	}
	
	
	IEnumerator TuggummiGoBack(){
		// Blocks all three touch handlers until the tip is back in place.
		gumBusy = true;
		audio.pitch = 0.75f;
		audio.clip = GumSound;
		audio.PlayDelayed(0.15f);
		
		Vector3 startPos = TuggummiSpetsJoint.localPosition;
		Vector3 endPos = TuggummiSpetsLocalStartPos;
		float startTime = Time.time;
		float curT = 0;
		float curPerc = 0f;
		while(curPerc < 1f){
			curT = Time.time - startTime;
			curPerc = (float)Cubic.EaseIn(curT, 0f, 1f, 0.25f);
			curPerc = Mathf.Min(1f, curPerc);
			Vector3 curPos = Vector3.Lerp(startPos, endPos, curPerc);
			TuggummiSpetsJoint.localPosition = curPos;
			// The scales lerp from their current values each frame, so they reach one sooner than
			// the tip reaches its start.
			TuggummiScaleJoint.localScale = Vector3.Lerp(TuggummiScaleJoint.localScale, Vector3.one, curPerc);
			TuggummiSpetsJoint.localScale = Vector3.Lerp(TuggummiSpetsJoint.localScale, Vector3.one, curPerc);
			yield return null;
		}
		gumBusy = false;
		TuggummiObj.SetActive(false);
	}
	
	
	IEnumerator FinishScene(){
		
		VirtualTouch.inputBusy = true;
		
		gumBusy = true;
		GumAnim.CrossFade("Fly");
		BirdAnim.CrossFade("Fly");
		yield return new WaitForSeconds(0.75f);
		
		audio.pitch = 1f;
		audio.clip = ChirpLong;
		audio.Play();
		
		// Waits the rest of the Fly clip after the chirp, with a minimum of one second: a 3-second
		// Fly and a 1.5-second chirp give 1.5 seconds.
		float clipLength = Mathf.Max(1f, BirdAnim["Fly"].length - audio.clip.length);
		yield return new WaitForSeconds(clipLength);
		
		GUI_Controller.SwitchScene("_Feeding", GUI_Controller.TransitionType.Stars);
	}
}
