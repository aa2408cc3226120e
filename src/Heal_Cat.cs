/*
 * Runs the cat-healing scene as a chain of steps. Each tool's CorrectCallback, subscribed in
 * Start, starts a coroutine that waits and then activates the next tool, in the order cotton,
 * flask, patch. The wound's first hit swaps the idle Blink loop for the Angry face sequence. The
 * patch step blocks input, plays the happy faces, a delayed car horn and the patch animation, then
 * switches to the feeding scene.
 */
using UnityEngine;
using System.Collections;

public class Heal_Cat : MonoBehaviour {

	public Cotton cottonPiece;

	public FlaskNew flask;

	public Wound wound;

	public DragDropObject patch;

	public SpriteAnimsHelper patchAnim;

	public SpriteAnimsHelper EyeAnim;

	public SpriteAnimsHelper WhiskersAnim;

	public AudioClip CarHorn;
	public float carHornDelay;
	public float carHornVolume = 1.0f;


	void Start() {

		cottonPiece.CorrectCallback += FinishCotton;

		patch.CorrectCallback += FinishPatch;

		wound.CorrectCallback += FinishWound;

		wound.FirstHitCallback += WoundFirstHit;

		flask.CorrectCallback += FinishFlask;

		StartCoroutine("Blink");
	}

	void FinishCotton(float waitTime) {

		StartCoroutine(FinishCottonIEN(waitTime));
	}

	IEnumerator FinishCottonIEN(float waitTime) {

		yield return new WaitForSeconds(waitTime);

		// Waits again for however many seconds cottonPiece.FinishThis returns, so the flask
		// appears only after the cotton's own finish has played out.
		yield return new WaitForSeconds(cottonPiece.FinishThis());

		flask.gameObject.SetActive(true);
	}

	void WoundFirstHit() {

		// Blink was started by name in Start, so it can be stopped by the same name here.
		StopCoroutine("Blink");

		StartCoroutine("Angry");
	}

	bool FinishWound(){

		flask.FinishThis();

		return false;
	}

	void FinishFlask(float waitTime) {

		StartCoroutine(FinishFlaskIEN(waitTime));
	}

	IEnumerator FinishFlaskIEN(float waitTime) {

		yield return new WaitForSeconds(waitTime);

		patch.gameObject.SetActive(true);
	}

	void FinishPatch(float waitTime) {

		StartCoroutine(FinishPatchIEN(waitTime));
	}

	IEnumerator FinishPatchIEN(float waitTime) {

		// Block input.
		VirtualTouch.inputBusy = true;


		// Start Happy!
		StopCoroutine("Angry");
		StartCoroutine("Happy");
		patch.FinishThis();

		// The same AudioSource is reused, so whatever Angry played is stopped and its clip is
		// swapped for the horn.
		audio.Stop();
		audio.clip = CarHorn;
		audio.volume = carHornVolume;
		audio.PlayDelayed(carHornDelay);

		patchAnim.gameObject.SetActive(true);
		patchAnim.Play("Patch");

		yield return new WaitForSeconds(patchAnim.GetLengthSeconds() + 1.0f);

		GUI_Controller.SwitchScene("_Feeding", GUI_Controller.TransitionType.Stars, false, false);
	}

	IEnumerator Blink() {

		while (true) {

			yield return new WaitForSeconds(Random.Range(0.0f, 4.0f));
			EyeAnim.Play("Blink");
			WhiskersAnim.Play("Blink");
		}
	}

	IEnumerator Angry() {

		// Overwrite previous.
		EyeAnim.Play("Angry0");
		WhiskersAnim.Play("Angry0");
		yield return new WaitForSeconds(0.35f);
		audio.Play();

		// Waits out the rest of the first angry clip, since 0.35 s of it already passed before the
		// sound.
		yield return new WaitForSeconds(EyeAnim.GetLengthSeconds("") - 0.35f);
		EyeAnim.Play("Angry1");
		WhiskersAnim.Play("Angry1");

		yield return new WaitForSeconds(EyeAnim.GetLengthSeconds(""));
		EyeAnim.Play("Angry2");
		WhiskersAnim.Play("Angry2");
	}

	IEnumerator Happy() {

		// Overwrite previous.
		EyeAnim.Play("Happy0");
		WhiskersAnim.Play("Happy0");
		yield return new WaitForSeconds(EyeAnim.GetLengthSeconds(""));

		EyeAnim.Play("Happy1");
		WhiskersAnim.Play("Happy1");
	}
}
