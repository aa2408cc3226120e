/*
 * Drives a physics turtle that the player must turn over. Each frame it measures uprightness as
 * myCurAngDot (1 upright, 0 upside down), scrubs the shell-turn animation, switches sprite moods,
 * and sets angular drag from how high the unheld turtle sits on screen. Outside code calls
 * AddGrabbed and SubGrabbed to count holds, which stop or restart the Idle loop. Once the turtle
 * rests upside down below y = -1, FinishScene locks input, reports success, tweens it into a fixed
 * pose, flips it and switches to the feeding scene.
 */
using UnityEngine;
using System.Collections;

public class Heal_Turtle : MonoBehaviour {

	public AudioClip[] SpeedClips;
	public AudioClip[] ThumpClips;
	public AudioClip DoneClip;
	public AudioClip JumpClip;
	public AudioClip[]FailClip;
	public AudioSource OtherAudio;

	public float angSpeedThreshold;
	public float linearSpeedThreshold;
	public float speedTForFailSound;
	
	public float grabbedRotDrag = 0.05f;
	public float notGrabbedMaxRotDrag = 10f;
	[HideInInspector]
	public float myCurAngDot;
	
	Animation MyAnim;
	
	SpriteAnimsHelper MySpriteAnim;
	
	int grabbed;
	
	bool isHappy;
	
	bool isBusy;
	
	Transform MyTransform;
	
	public delegate void Correct();
	
	public Correct CorrectCallback;
	
	bool mayFailSound;
	
	
	// Use this for initialization
	void Start () {
		
		MyAnim = GetComponentInChildren<Animation>();
		if(MyAnim != null){
			MyAnim["ShellTurn"].enabled = true;
			MyAnim["ShellTurn"].speed = 0f;
		}
		
		MySpriteAnim = GetComponentInChildren<SpriteAnimsHelper>();
		
		StartCoroutine("Idle");
		
		MyTransform = transform;
	}
	
	
	// Update is called once per frame
	void Update () {
		
		if(isBusy){
			return;
		}
		
		// Maps the dot of world up and the turtle's up from [-1,1] to [0,1]: upright gives 1,
		// sideways 0.5, upside down 0.
		myCurAngDot = Vector3.Dot(Vector3.up, transform.up)+1f;
		myCurAngDot *= 0.5f;
		

		float curAngSpeed, linearSpeed;
		// Squared magnitudes, so all speed thresholds are compared against squared speeds.
		linearSpeed = rigidbody.velocity.sqrMagnitude;
		
		if(linearSpeed > speedTForFailSound){
			mayFailSound = true;
		}
		
		curAngSpeed = rigidbody.angularVelocity.sqrMagnitude;
		if(!audio.isPlaying ){
			if(curAngSpeed > angSpeedThreshold || linearSpeed > linearSpeedThreshold)
			if(SpeedClips != null){
				audio.clip = SpeedClips[Random.Range(0, SpeedClips.Length)];
				audio.Play();
			}
		}
		
		
		
		// Returning here skips the rest of this frame; FinishScene sets isBusy before its first
		// yield, so later frames stop as well.
		if(myCurAngDot < 0.01f && linearSpeed < 1f && curAngSpeed < 1f){
			if(MyTransform.position.y < -1f){
				StartCoroutine(FinishScene());
				return;
			}
		}
		
		// ShellTurn was paused with speed 0 in Start, so it is scrubbed by hand: upright shows
		// time 0, upside down shows time 1.
		MyAnim["ShellTurn"].normalizedTime = 1f - myCurAngDot;
		// Past sideways the turtle plays Happy once; coming back above 0.5 plays PickUp only while
		// it is still held.
		if(myCurAngDot < 0.5f){
			if(!isHappy){
				isHappy = true;
				MySpriteAnim.Play("Happy");
			} 
		} else {
			if(isHappy){
				isHappy = false;
				if(grabbed > 0){
					MySpriteAnim.Play("PickUp");
				}
			} 
		}
		
		
		if(grabbed > 0){
			rigidbody.angularDrag = grabbedRotDrag;
		} else {
			// Unheld drag rises with viewport height: r = 0.5 with the defaults gives Lerp(0.05,
			// 10, 0.5) = 5.025.
			float r;
			r = Camera.main.WorldToViewportPoint(transform.position).y;
			r = Mathf.Clamp01(r);
			float ang=  Mathf.Lerp(grabbedRotDrag, notGrabbedMaxRotDrag, r);
			rigidbody.angularDrag = ang;
		}
	}
	
	
	
	void FixedUpdate(){
		
		if(grabbed > 0){
			return;
		}
		
		
		float posX = Camera.main.WorldToViewportPoint(transform.position).x;
		// Maps viewport x to [-1,1]; beyond ±0.75, i.e. the outer eighth of each side, a constant
		// force pushes the unheld turtle back toward the centre.
		posX = (Mathf.Clamp01(posX) - 0.5f)*2f;
		if(posX > 0.75){
			rigidbody.AddForce(Vector3.left * 10f);
		} else if(posX < -0.75){
			rigidbody.AddForce(Vector3.right * 10f);
		}
	}
	
	
	IEnumerator FinishScene(){
		VirtualTouch.inputBusy = true;
		
		if(CorrectCallback != null){
			CorrectCallback();
		}
		
		isBusy = true;
		
		// Freezes every child rigidbody so physics cannot fight the scripted tween.
		Rigidbody[] rigs = GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody curRig in rigs){
			curRig.isKinematic = true;
		}
		
		Vector3 startPos = transform.position;
		Vector3 endPos = startPos;
		endPos.x = 0.5f;
		
		Quaternion startRot = transform.rotation;
		Quaternion endRot = Quaternion.Euler(0f, 0f, 180f);
		float startTime = Time.time;
		float curT = 0;
		float curPerc = 0f;
		while(curPerc < 1f){
			curT = Time.time - startTime;
			// Eases over 0.5 seconds, and the value is clamped so the last frame lands exactly on
			// the end pose.
			curPerc = (float)Cubic.EaseInOut(curT, 0f, 1f, 0.5f);
			curPerc = Mathf.Min(1f, curPerc);
			transform.rotation = Quaternion.Slerp(startRot, endRot, curPerc);
			transform.position = Vector3.Lerp(startPos, endPos, curPerc);
			yield return null;
		}
		
		MyAnim.Play("Bounche");
		
		transform.Rotate(0f, 0f, 180f, Space.World);
		
		MySpriteAnim.Play("HappyTurnAround");
		
		if(OtherAudio != null){
			OtherAudio.clip = DoneClip;
			OtherAudio.PlayDelayed(0.33f);
		}
		
		audio.clip = JumpClip;
		audio.Play();
		
		
		
		// Waits the length of the Animation's default clip plus one second.
		yield return new WaitForSeconds(MyAnim.clip.length + 1f);
		
		GUI_Controller.SwitchScene("_Feeding", GUI_Controller.TransitionType.Stars);
	}
	
	
	public void AddGrabbed(){
		MySpriteAnim.Play("PickUp");
		grabbed++;
		StopCoroutine("Idle");
	}

	public void SubGrabbed(){
		grabbed--;
		if(grabbed == 0){
			// On the last release, a fail clip plays if the turtle is still mostly upright and had
			// earlier exceeded speedTForFailSound; the flag is cleared so it plays once per such
			// move.
			if(myCurAngDot > 0.6f && mayFailSound){
				mayFailSound = false;
				audio.clip = FailClip[Random.Range(0, FailClip.Length)];
				audio.Play();
			}

			StartCoroutine("Idle");
		}
	}
	
	
	void OnCollisionEnter(Collision coll){
		if(OtherAudio != null){
			if(coll.relativeVelocity.magnitude > 3f){
				OtherAudio.clip = ThumpClips[Random.Range(0, ThumpClips.Length)];
				OtherAudio.Play();
			}
		}
	}
	
	
	/// <summary>
	/// Started and stopped by name. Int Range excludes 3, so it picks Idle0 to Idle2 unless happy.
	/// </summary>
	IEnumerator Idle(){
		while(true){
			
			if(!isHappy){
				int rand = Random.Range(0, 3);
				string name = "Idle" + rand;
				MySpriteAnim.Play(name);
			}
			yield return new WaitForSeconds(MySpriteAnim.GetLengthSeconds() + Random.Range(0f, 2.5f));
		}
	}
}
