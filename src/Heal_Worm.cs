/*
 * Runs a touch puzzle in which dragging the worm's head or tail toward its knot loosens it one
 * step at a time, three steps in all. The touch handlers compare finger height with the screen
 * midpoint to choose head or tail, and to tell a push toward the knot from a stretch away from it.
 * StopGrab then advances currentStep or leaves it, plays sounds and restarts the Idle or Angry
 * loop, with wormBusy blocking grabs meanwhile. The release after the third step runs FinishScene
 * instead.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class Heal_Worm : Touchable_Abstract {
	const int stepsToComplete = 3;

	public SpriteAnimsHelper[] HeadParts;
	public SpriteAnimsHelper[] TailParts;
	public SpriteAnimsHelper[] BasicParts;

	public SpriteAnimsHelper Knot;
	public SpriteAnimsHelper Fullbody;
	public SpriteAnimsHelper Eyes;

	public ParticleSystem Hearticles;

	public AudioSource OuchSource;
	public AudioClip[] OuchSounds;

	public AudioClip[] Stretch;
	public AudioClip[] Open;
	public AudioClip Opened;
	public AudioClip Kiss;

	//this is not constants because of different screen sizes
	float fingerMoveDistForStep = 1.0f;
	float fingerMoveDistForInverse = 5.0f;
	int currentStep = 0;
	float fingerStartHeight = -1.0f;
	float fingerCurHeight = -1.0f;
	float fingerPrevHeight = -1.0f;
	float knotMidHeight;

	bool grabbed = false;
	bool pushingReversed = false;
	bool wormBusy = false;
	bool saidOuch = false;

	float stretchAudioTime = 0;

	protected override void Start () {
		base.Start();
		TouchPosTest = null;
		// On a 1000 px tall screen the midpoint is 500, a 100 px push completes a step, and a 250
		// px stretch is a full stretch.
		knotMidHeight = Screen.height*0.5f;
		fingerMoveDistForStep = Screen.height*0.1f;
		fingerMoveDistForInverse = Screen.height*0.25f;
		StartCoroutine("Idle");
	}

	void PlayBasicAnim(SpriteAnimsHelper[] SpriteGroup, string animName, int startFrom = -1, bool reverse = false) {
		foreach(SpriteAnimsHelper sah in SpriteGroup) {
			sah.Play(animName, startFrom, reverse);
		}
	}

	void SetBasicAnim(SpriteAnimsHelper[] SpriteGroup, string animName) {
		foreach(SpriteAnimsHelper sah in SpriteGroup) {
			sah.SetAnimation(animName, false, false);
		}
	}

	void StopBasicAnim() {
		foreach(SpriteAnimsHelper sah in BasicParts) {
			sah.Stop();
		}
	}

	void ShowBasicFramePercent(SpriteAnimsHelper[] SpriteGroup, float percent) {
		foreach(SpriteAnimsHelper sah in SpriteGroup) {
			sah.ShowFramePercent(percent);
		}
	}

	void SetKnotFramePercent(float percent) {
		// Stretching only undoes steps: full stretch maps to -1 and none to 3, so with currentStep
		// 2 a half stretch gives (int)Lerp(-1, 3, 0.5) = 1, shows knot frame 2 and drops
		// currentStep to 1.
		percent = Mathf.Clamp01(1.0f-percent);
		int desiredFrame = (int)Mathf.Lerp(-1, stepsToComplete, percent);
		if(desiredFrame < currentStep) {
			Knot.SetFrame(desiredFrame+1);
			currentStep = Mathf.Max(0, desiredFrame);
		}
	}

	float AnimLength(SpriteAnimsHelper part, string animName = "") {
		return part.GetLengthSeconds(animName);
	}

	int GetCurrentFrame(SpriteAnimsHelper part) {
		return part.GetCurrentFrame();
	}

	IEnumerator Angry() {
		PlayBasicAnim(BasicParts, "Angry");
		yield return new WaitForSeconds(1.5f);
		StartCoroutine("Idle");
	}

	IEnumerator Idle() {
		if(currentStep == 0) {
			PlayBasicAnim(BasicParts, "Standard");
		} else if (currentStep == 1) {
			PlayBasicAnim(BasicParts, "Happy");
		} else if(currentStep == 2) {
			PlayBasicAnim(BasicParts, "VeryHappy");
		}
		yield return new WaitForSeconds(Random.Range(0, 2.5f));
		// Range(1, 6) yields 1 to 5, so one roll in five blinks; the loop restarts itself by name
		// so that StopCoroutine("Idle") can end it.
		int idleNumber = Random.Range(1, 6);
		if(idleNumber > 4) {
			Eyes.Play("Blink");
			yield return new WaitForSeconds(AnimLength(Eyes));
		} else {
			int animOffset = currentStep+1;
			//Knot disables only on ending
			if(GetCurrentFrame(Knot) == 0) {
				animOffset -= 1;
			}
			// Later steps shift rolls to lower idles: with currentStep 1 and the knot not on frame
			// 0 the offset is 2, so a roll of 4 plays Idle2.
			idleNumber = Mathf.Max(1, idleNumber-animOffset);
			string animName = "Idle" + idleNumber;
			PlayBasicAnim(BasicParts, animName);
			yield return new WaitForSeconds(AnimLength(BasicParts[0]));
		}
		StartCoroutine("Idle");
	}

	protected override void OnTouchBegin(VirtualTouch.VTouch touch) {
		if(wormBusy) {
			return;
		}
		// Distances are measured from the grab point; a grab below the midpoint moves the tail,
		// otherwise the head.
		fingerStartHeight = fingerCurHeight = fingerPrevHeight = touch.position.y;
		grabbed = true;
		pushingReversed = false;
		StopBasicAnim();
		SetBasicAnim(BasicParts, "Squash");
		StopCoroutine("Idle");
		StopCoroutine("Angry");
	}

	protected override void OnTouchMove(VirtualTouch.VTouch touch) {
		if(wormBusy || !grabbed) {
			return;
		}
		fingerCurHeight = touch.position.y;
		if(Time.time >= stretchAudioTime) {
			// Uses the previous move's height; on the first move after a grab it is the grab's
			// height.
			float pitch = Mathf.Abs(fingerPrevHeight-fingerCurHeight)*0.1f;
			// A 10 px change between moves gives pitch 1.0, and stretchAudioTime limits stretch
			// sounds to one per 0.1 s.
			pitch = Mathf.Clamp(pitch, 0.5f, 1.75f);
			audio.clip = Stretch[Random.Range(0, Stretch.Length)];
			audio.pitch = pitch;
			audio.volume = 0.5f;
			audio.Play();
			stretchAudioTime = Time.time + 0.1f;
		}
		// Moving from the grab side toward the midpoint is a push, measured against
		// fingerMoveDistForStep.
		if((fingerCurHeight > fingerStartHeight && fingerStartHeight < knotMidHeight)
			|| (fingerCurHeight < fingerStartHeight && fingerStartHeight > knotMidHeight)) {
			if(pushingReversed == true) {
				pushingReversed = false;
				if(fingerStartHeight < knotMidHeight) {
					SetBasicAnim(TailParts, "Squash");
				} else {
					SetBasicAnim(HeadParts, "Squash");
				}
			}
			float framePercent = Mathf.Abs(fingerCurHeight - fingerStartHeight)/fingerMoveDistForStep;
			if(fingerStartHeight < knotMidHeight) {
				ShowBasicFramePercent(TailParts, framePercent);
			} else {
				ShowBasicFramePercent(HeadParts, framePercent);
			}
			if(framePercent >= 1) {
				// Reaching the third step does not end the grab; the release then runs StopGrab
				// with currentStep already 3, which starts the ending.
				if(currentStep + 1 == stepsToComplete) {
					currentStep++;
					Knot.SetFrame(currentStep+1);
				}
				if(currentStep < stepsToComplete) {
					// StopGrab clears grabbed and sets wormBusy before its first yield, so later
					// moves of this touch return early.
					StartCoroutine(StopGrab(true));
				}
			}
		} else if((fingerCurHeight > fingerStartHeight && fingerStartHeight > knotMidHeight)
			|| (fingerCurHeight < fingerStartHeight && fingerStartHeight < knotMidHeight)) {
			// Moving away from the midpoint stretches the end over fingerMoveDistForInverse and
			// can take the knot back to earlier steps; the ouch sound plays once per grab past
			// 80%.
			if(pushingReversed == false) {
				pushingReversed = true;
				if(fingerStartHeight < knotMidHeight) {
					SetBasicAnim(TailParts, "Stretch");
				} else {
					SetBasicAnim(HeadParts, "Stretch");
				}
			}
			float framePercent = Mathf.Abs(fingerCurHeight - fingerStartHeight)/fingerMoveDistForInverse;
			if(fingerStartHeight < knotMidHeight) {
				ShowBasicFramePercent(TailParts, framePercent);
			} else {
				ShowBasicFramePercent(HeadParts, framePercent);
			}
			SetKnotFramePercent(framePercent);
			if(framePercent > 0.8f && saidOuch == false) {
				saidOuch = true;
				OuchSource.clip = OuchSounds[Random.Range(0, OuchSounds.Length)];
				OuchSource.Play();
			}
		}
		fingerPrevHeight = fingerCurHeight;
	}

	protected override void OnTouchFinish(VirtualTouch.VTouch touch) {
		if(wormBusy || !grabbed) {
			return;
		}
		StartCoroutine(StopGrab(false));
	}

	IEnumerator StopGrab(bool correctWay) {
		grabbed = false;
		// The released end plays backward from its current frame to get back to rest.
		if(fingerStartHeight < knotMidHeight) {
			PlayBasicAnim(TailParts, string.Empty, GetCurrentFrame(TailParts[0]), true);
		} else {
			PlayBasicAnim(HeadParts, string.Empty, GetCurrentFrame(HeadParts[0]), true);
		}
		wormBusy = true;
		if(!correctWay) {
			// A plain release is correct only once the third step is reached; any other release
			// leaves currentStep as it is and starts Angry.
			correctWay = currentStep == stepsToComplete;
		}
		if(correctWay) {
			currentStep++;
			// Only the release after the third step reaches this branch, with currentStep 4, so
			// Open[2] plays and wormBusy stays set for FinishScene.
			if(currentStep > stepsToComplete) {
				audio.clip = Open[currentStep-2];
				audio.pitch = 1.0f;
				audio.volume = 0.6f;
				audio.Play();
				StartCoroutine(FinishScene(audio.clip.length));
				yield break;
			} else {
				Knot.SetFrame(currentStep+1);
				audio.clip = Open[currentStep-1];
				audio.pitch = 1.0f;
				audio.volume = 0.6f;
				audio.Play();
			}
		}
		yield return new WaitForSeconds(AnimLength(BasicParts[0]));
		wormBusy = false;
		if(correctWay) {
			StartCoroutine("Idle");
		} else {
			StartCoroutine("Angry");
		}
		saidOuch = false;
	}

	IEnumerator FinishScene(float initWaitTime) {
		// Blocks all VirtualTouch input for the rest of the scene; the Opened sound starts 0.2 s
		// before the open clip ends.
		VirtualTouch.inputBusy = true;
		wormBusy = true;
		Knot.gameObject.SetActive(false);
		Fullbody.Play("FullBody");
		PlayBasicAnim(BasicParts, "FullBody");
		yield return new WaitForSeconds(initWaitTime-0.2f);
		audio.clip = Opened;
		audio.pitch = 1.0f;
		audio.volume = 0.6f;
		audio.Play();
		yield return new WaitForSeconds(Fullbody.GetLengthSeconds()+1.0f);
		audio.clip = Kiss;
		audio.pitch = 1.0f;
		audio.volume = 0.6f;
		audio.Play();
		PlayBasicAnim(BasicParts, "Kiss");
		Fullbody.Play("Kiss");
		yield return new WaitForSeconds(0.5f);
		Hearticles.Play();
		yield return new WaitForSeconds(Fullbody.GetLengthSeconds()+1.0f);
		GUI_Controller.SwitchScene("_Feeding", GUI_Controller.TransitionType.Stars);
	}
}
