/*
 * A draggable flask that slides in to InTransform, follows the finger while tilting toward
 * MoveToTransform, and snaps to FinishTransform once the finger gets within sizeToPick of it.
 * After that snap it empties, plays the drop, swaps its mesh, hides the wound and hands
 * CorrectCallback the time to wait. Once busy is set, on the snap or the slide out, every touch
 * handler returns at once. saveLoc and saveRot hold the rest pose that a released drag eases back
 * to. FinishThis is then called to slide the flask out and destroy it.
 */
using System;
using System.Collections;
using UnityEngine;

public class Flask : Touchable_Abstract {
	public Transform MoveToTransform, FinishTransform, InTransform, OutTransform;
	public SpriteAnimsHelper LiquidSpriteAnim, DropSpriteAnim;
	public Mesh CorrectMesh;
	public AudioClip InAudioClip, CorrectAudioClip, FinishAudioClip, CancelAudioClip;
	public AudioClip[] PickAudioClips;

	public float inAudioDelay;

	public GameObject wound;

	public float sizeToPick = 1.5f, correctDelay = 0.5f, inTime = 1.5f, outTime = 0.75f;
	[HideInInspector]
	public bool isPicked;

	/// <summary>
	/// Receives the seconds the listener should wait: correctDelay plus the drop animation's
	/// length.
	/// </summary>
	public delegate void Correct(float waitTime);
	public Correct CorrectCallback;

	Mesh StartMesh;
	bool busy;

	AudioSource MyAudio;
	Transform MyTransform;
	MeshFilter MyMF;
	Vector3 saveLoc;
	Quaternion saveRot;

	bool turnAnim;
	float saveRotAnimPos;

	/// <summary>
	/// Taking the pose from InTransform here means a drag released before ObjIn ends still returns
	/// to the in position, not the spawn point.
	/// </summary>
	void Awake() {
		MyTransform=transform;

		saveLoc=MyTransform.position;
		saveRot=MyTransform.rotation;

		if (InTransform!=null) {
			saveLoc=InTransform.position;
			saveRot=InTransform.rotation;
		}
	}

	protected override void Start () {
		base.Start();

		// Converts sizeToPick from world units to pixels by offsetting the world point at the
		// screen origin and reading its screen x. For example, if it spans 120 pixels, TestDistSqr
		// becomes 14400 for the base hit test.
		Vector3 _v=Camera.main.ScreenToWorldPoint(Vector3.zero);
		float _f=Camera.main.WorldToScreenPoint(_v+Vector3.right*sizeToPick).x;
		TestDistSqr=_f*_f;

		MyAudio=GetComponentInChildren<AudioSource>();
		MyMF=GetComponentInChildren<MeshFilter>();
		if (MyMF!=null) {
			StartMesh=MyMF.mesh;
		}

		if (InTransform!=null) {
			StartCoroutine("ObjIn");
		}

		if (LiquidSpriteAnim!=null) {
			LiquidSpriteAnim.Play("Idle");
		}

		if (MyAudio!=null) {
			MyAudio.volume=0.25f;
			MyAudio.clip=InAudioClip;
			MyAudio.PlayDelayed(inAudioDelay);
		}
	}

	protected override void OnTouchBegin (VirtualTouch.VTouch touch) {
		if (busy) {return;}

		// Dragging overrides the slide in; stopping by name only works because ObjIn was started
		// with its string name.
		StopCoroutine("ObjIn");
		isPicked=true;

		Vector3 _v=Camera.main.ScreenToWorldPoint(touch.position);
		_v.z=TestDepth;
		MyTransform.position=_v;

		if (MyAudio!=null&&PickAudioClips!=null&&PickAudioClips.Length>0) {
			MyAudio.volume=1.0f;
			MyAudio.clip=PickAudioClips[UnityEngine.Random.Range(0,PickAudioClips.Length)];
			MyAudio.Play();
		}

		StopCoroutine("ResetObjPos");

		if (LiquidSpriteAnim!=null) {
			LiquidSpriteAnim.Stop();
		}

	}
	protected override void OnTouchMove (VirtualTouch.VTouch touch) {
		if (busy) {return;}

		Vector3 _v=Camera.main.ScreenToWorldPoint(touch.position);
		_v.z=TestDepth;
		MyTransform.position=_v;

		Vector3 _pos=MoveToTransform.position;
		_pos.z=_v.z;

		float _f;

		// Z was matched above, so this squared distance is measured in the screen plane and is
		// compared against the squared world radius.
		float _distSqr=(_v-_pos).sqrMagnitude;
		if (_distSqr<=sizeToPick*sizeToPick) {
			StartCoroutine(MoveToGoalPos());
			return;
		}

		// Normalises by the squared world x of the screen's left edge. If that edge is at x=-5 and
		// distSqr is 10, then saveRotAnimPos is 0.4. The flask then turns 60% toward the target
		// rotation and shows 60% of the Turn frames.
		_f=Camera.main.ScreenToWorldPoint(Vector3.zero).x;
		_f=Mathf.Abs(_f);
		_f*=_f;

		saveRotAnimPos=Mathf.Clamp01(_distSqr/_f);
		// Turn is set once as the flask enters range, and Idle is restored only when it is fully
		// back out at 1.0.
		if (saveRotAnimPos<1.0f&&!turnAnim&&LiquidSpriteAnim!=null) {
			LiquidSpriteAnim.SetAnimation("Turn",false);
			turnAnim=true;
		}
		else if (saveRotAnimPos==1.0f&&turnAnim) {
			LiquidSpriteAnim.Play("Idle");
			turnAnim=false;
		}

		MyTransform.rotation=Quaternion.Lerp(saveRot,MoveToTransform.rotation,1.0f-saveRotAnimPos);
		if (turnAnim) LiquidSpriteAnim.ShowFramePercent(1.0f-saveRotAnimPos);
	}
	protected override void OnTouchFinish (VirtualTouch.VTouch touch) {
		if (busy) {return;}

		isPicked=false;

		StartCoroutine("ResetObjPos");

		if (MyAudio!=null) {
			MyAudio.volume=1.0f;
			MyAudio.clip=CancelAudioClip;
			MyAudio.Play();
		}

		if (LiquidSpriteAnim!=null) {
			LiquidSpriteAnim.Play("Idle");
		}
	}
	
	/// <summary>
	/// Eases over inTime, clamped at 1 so the last frame lands on InTransform and the loop ends.
	/// The reached pose then becomes the rest pose.
	/// </summary>
	IEnumerator ObjIn() {
		Vector3 _startPos=MyTransform.position;
		Quaternion _startRot=MyTransform.rotation;

		float _startTime=Time.time;
		float _ct=0.0f;
		float _percent=0.0f;

		float _inTimePerMoved=inTime;

		while (_percent<1.0f) {

			_ct=Time.time-_startTime;
			_percent=(float)Cubic.EaseOut(_ct,0,1,_inTimePerMoved);
			_percent=Mathf.Min(1.0f,_percent);

			MyTransform.position=Vector3.Lerp(_startPos,InTransform.position,_percent);
			MyTransform.rotation=Quaternion.Lerp(_startRot,InTransform.rotation,_percent);

			yield return null;
		}

		saveLoc=MyTransform.position;
		saveRot=MyTransform.rotation;
	}

	/// <summary>
	/// Sets busy first so that no touch can move the flask while it slides out, and destroys it at
	/// the end.
	/// </summary>
	IEnumerator ObjOut() {
		busy=true;
		
		Vector3 _startPos=MyTransform.position;
		Quaternion _startRot=MyTransform.rotation;
		
		float _startTime=Time.time;
		float _ct=0.0f;
		float _percent=0.0f;
		
		float _outTimePerMoved=outTime;
		
		while (_percent<1.0f) {
			
			_ct=Time.time-_startTime;
			_percent=(float)Cubic.EaseIn(_ct,0,1,_outTimePerMoved);
			_percent=Mathf.Min(1.0f,_percent);
		
			MyTransform.position=Vector3.Lerp(_startPos,OutTransform.position,_percent);
			MyTransform.rotation=Quaternion.Lerp(_startRot,OutTransform.rotation,_percent);
			
			yield return null;
		}
		
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Eases back to the rest pose over a fixed 0.25 seconds.
	/// </summary>
	IEnumerator ResetObjPos() {
		Vector3 _startPos=MyTransform.position;
		Quaternion _startRot=MyTransform.rotation;

		float _startTime=Time.time;
		float _ct=0.0f;
		float _percent=0.0f;

		while (_percent<1.0f) {
			_ct=Time.time-_startTime;
			_percent=(float)Cubic.EaseInOut(_ct,0,1,0.25);
			_percent=Mathf.Min(1.0f,_percent);

			MyTransform.position=Vector3.Lerp(_startPos,saveLoc,_percent);
			MyTransform.rotation=Quaternion.Lerp(_startRot,saveRot,_percent);

			yield return null;
		}
	}

	/// <summary>
	/// Swaps to CorrectMesh 0.15 seconds in, then waits out the rest of the drop.
	/// </summary>
	IEnumerator WoundRemove() {
		yield return new WaitForSeconds(0.15f);
		if (MyMF && CorrectMesh!=null) {
			MyMF.mesh=CorrectMesh;
		}
		// Waits for the rest of the drop animation, when there is one, so the wound hides as the
		// drop lands.
		if (DropSpriteAnim!=null) {
			yield return new WaitForSeconds(DropSpriteAnim.GetLengthSeconds()-0.15f);
		}
		if (wound) {
			wound.SetActive(false);
		}
	}

	IEnumerator MoveToGoalPos() {
		isPicked=false;
		busy=true;

		Vector3 _startPos=MyTransform.position;
		Quaternion _startRot=MyTransform.rotation;
		
		float _startTime=Time.time;
		float _ct=0.0f;
		float _percent=0.0f;

		if (!turnAnim&&LiquidSpriteAnim!=null) {
			LiquidSpriteAnim.SetAnimation("Turn",false);
		}
		
		while (_percent<1.0f) {
			_ct=Time.time-_startTime;
			_percent=(float)Cubic.EaseInOut(_ct,0,1,0.25);
			_percent=Mathf.Min(1.0f,_percent);
			
			MyTransform.position=Vector3.Lerp(_startPos,FinishTransform.position,_percent);
			MyTransform.rotation=Quaternion.Lerp(_startRot,FinishTransform.rotation,_percent);
			// Keeps the liquid frame from dropping below the tilt already reached during the drag.
			_percent=Mathf.Max(1.0f-saveRotAnimPos,_percent);
			if (LiquidSpriteAnim!=null) LiquidSpriteAnim.ShowFramePercent(_percent);
			yield return null;
		}

		if (MyAudio!=null) {
			MyAudio.volume=1.0f;
			MyAudio.clip=CorrectAudioClip;
			MyAudio.PlayDelayed(0.6f);
		}
		// For example, a correctDelay of 0.5 and a one-second drop give 1.5 seconds to
		// CorrectCallback.
		float _waitTime=correctDelay;

		if (LiquidSpriteAnim!=null) {
			LiquidSpriteAnim.Play("Empty");
		}

		if (DropSpriteAnim!=null) {
			DropSpriteAnim.Play("Drop");
			_waitTime+=DropSpriteAnim.GetLengthSeconds();
		}

		StartCoroutine(WoundRemove());

		if (CorrectCallback!=null) {
			CorrectCallback(_waitTime);
		}

	}

	/// <summary>
	/// Returns how long until the flask is gone: outTime when it slides out, or 0 when it is
	/// destroyed at once.
	/// </summary>
	public float FinishThis() {
		if (MyAudio!=null) {
			MyAudio.volume=1.0f;
			MyAudio.clip=FinishAudioClip;
			MyAudio.PlayDelayed(0.2f);
		}

		if (OutTransform!=null) {
			StartCoroutine(ObjOut());
			return outTime;
		}
		Destroy(gameObject);
		return 0.0f;
	}
	
	/// <summary>
	/// The flask moves, so its current screen position is refreshed before the base hit test uses
	/// TestPos.
	/// </summary>
	protected override void MyTouchTest (VirtualTouch.VTouch touch) {
		TestPos=Camera.main.WorldToScreenPoint(MyTransform.position);
		base.MyTouchTest (touch);
	}

}
