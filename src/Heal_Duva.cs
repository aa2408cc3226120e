/*
 * Runs a bone-and-bandage scene. Each Bone found lowers a count through its CorrectCallback, and
 * at zero the wing animation plays with timed sounds before the bandage appears. The bandage's
 * callback blocks input, plays the finish animation and switches to the feeding scene.
 */
using UnityEngine;
using System.Collections;

public class Heal_Duva : MonoBehaviour {

public AudioClip crackBones;

public AudioClip wingMove;

public ScrubObject Bandage;

// Start is called when this is loaded.
IEnumerator Start() {

	MyBones = FindObjectsOfType(typeof(Bone)) as Bone[];

	foreach (Bone b in MyBones) {

		b.CorrectCallback += BoneCorrect;
	}

	bonesAmount = MyBones.Length;

	if (Bandage) {

		Bandage.CorrectCallback += BandageCorrect;
	}

	WingAnim.Play();

	// Plays the wing clip for 0.05 s, then stops and rewinds it, so WingAnimate later plays it
	// from the start.
	yield return new WaitForSeconds(0.05f);

	WingAnim.Stop();
	WingAnim.Rewind();

	if (forceFinish) {

		yield return new WaitForSeconds(2.0f);

		WingFinishAnim.Play();
	}
}

void BoneCorrect(float waitTime) {

	bonesAmount--;

	if (bonesAmount <= 0) {

		StartCoroutine(WingAnimate(waitTime));
	}
}

IEnumerator WingAnimate(float waitTime) {

	yield return new WaitForSeconds(waitTime);

	WingAnim.Play();
	audio.clip = crackBones;
	// The crack sounds 22% into the clip, the wing sound plays at 75%, and the bandage appears
	// when the clip ends; with a 2 s clip these fall at 0.44 s, 1.5 s and 2 s.
	audio.PlayDelayed(WingAnim.clip.length * 0.22f);

	yield return new WaitForSeconds(WingAnim.clip.length * 0.75f);

	audio.clip = wingMove;
	audio.Play();

	yield return new WaitForSeconds(WingAnim.clip.length * 0.25f);

	Bandage.gameObject.SetActive(true);
}

void BandageCorrect(float waitTime) {

	StartCoroutine(AllIsGut(waitTime));
}

IEnumerator AllIsGut(float waitTime) {

	// Block input.
	VirtualTouch.inputBusy = true;

	yield return new WaitForSeconds(waitTime);

	WingFinishAnim.Play();

	yield return new WaitForSeconds(WingFinishAnim.clip.length);

	GUI_Controller.SwitchScene("_Feeding", GUI_Controller.TransitionType.Stars, false, false);
}

private Transform EyesTransform;

private Renderer BulaRend;

public Animation WingAnim;

public Animation WingFinishAnim;

private Vector3 eyesSavePos;

private Vector3 eyesTargPos;

public bool forceFinish;

private Bone[] MyBones;

private int bonesAmount;
}
