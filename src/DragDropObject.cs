/*
 * A touch-dragged piece that follows the finger, turns toward its goal as it nears it, and on
 * release either eases onto the goal or goes back to a saved rest pose. Awake and ObjIn set that
 * rest pose in saveLoc/saveRot, and ResetObjPos returns to it. Once MoveToGoalPos or ObjOut
 * starts, busy stays set, so every touch handler and Update ignore further input. After the goal
 * move it plays correct feedback and hands CorrectCallback a wait time. The public FinishThis
 * removes the piece by animation, by an exit move or by a delayed destroy, and returns a duration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DragDropObject : Touchable_Abstract
{
	public Transform MoveToTransform;
	public Transform FinishTransform;
	public Transform InTransform;
	public Transform OutTransform;
	
	public Mesh PickMesh;
	public Mesh CorrectMesh;
	public string IdleSpriteAnim;
	public string PickSpriteAnim;
	public string CorrectSpriteAnim;
	
	public AudioClip InAudioClip;
	public AudioClip [] PickAudioClips;
	public AudioClip CorrectAudioClip;
	public AudioClip FinishAudioClip;
	public AudioClip CancelAudioClip;
	
	public string StartAnimClip;
	public string FinishAnimClip;
	
	public float inAudioDelay = 0.0f;
	public bool shouldSnap = false;
	public bool shouldHangInAir = false;
	public BoxCollider dropSurface;
	/// <summary>
	/// True only while a touch holds the piece; Update reads it to tell a released piece from a
	/// held one.
	/// </summary>
	[HideInInspector] public bool isPicked = false;
	
	/// <summary>
	/// World-space width that Start turns into a squared pixel pick radius.
	/// </summary>
	public float sizeToPick = 1.5f;
	/// <summary>
	/// World-space radius around MoveToTransform, always compared squared.
	/// </summary>
	public float distToHitGoal = 0.75f;
	public float correctDelay = 0.5f;
	public float inTime = 1.5f;
	public float outTime = 0.75f;
	public float followSpeed = 10f;
	Mesh StartMesh;
	
	/// <summary>
	/// Last touch screen position; MoveObj(null) from Update reuses it, so a hanging piece keeps
	/// easing toward where the finger left.
	/// </summary>
	Vector3 saveTouchPos = Vector3.zero;
	
	/// <summary>
	/// Set by MoveToGoalPos and ObjOut and never cleared here.
	/// </summary>
	bool busy = false;
	bool hasBeenPicked = false;
	
	AudioSource MyAudio;
	Animation MyAnim;
	Transform MyTransform;
	SpriteAnimsHelper MySpriteAnim;
	MeshFilter MyMF;
	Vector3 saveLoc;
	Quaternion saveRot;
	Bounds dropSurfaceBounds;
	Transform dropSurfaceTransform;
	
	/// <summary>
	/// Receives seconds to wait: correctDelay plus the correct sprite animation's length, if one
	/// plays.
	/// </summary>
	public delegate void Correct(float waitTime);
	public Correct CorrectCallback;
	
	void Awake()
	{
		MyTransform = transform;
		saveLoc = MyTransform.position;
		saveRot = MyTransform.rotation;
		
		// ObjIn will carry the piece to InTransform, so that pose is the rest pose from the start.
		if(InTransform != null)
		{
			saveLoc = InTransform.position;
			saveRot = InTransform.rotation;
		}
		
		if(dropSurface)
		{
			// The box is centred on the collider's local origin with the collider's size; only
			// this box and the transform are kept before the collider component is destroyed.
			dropSurfaceBounds = new Bounds(Vector3.zero,dropSurface.size);
			dropSurfaceTransform = dropSurface.transform;
			Destroy(dropSurface);
		}
	}
	
	protected override void Start ()
	{
		base.Start();
		
		// Screen origin goes to world, is shifted right by sizeToPick, and comes back to screen,
		// so its x is the pick radius in pixels; e.g. x = 60 gives TestDistSqr = 3600.
		Vector3 worldZero = Camera.main.ScreenToWorldPoint(Vector3.zero);
		float str = Camera.main.WorldToScreenPoint(worldZero+Vector3.right*sizeToPick).x;
		TestDistSqr = str*str;
		
		MyAudio = GetComponentInChildren<AudioSource>();
		if(MyAudio == null)
		{
			MyAudio = gameObject.AddComponent<AudioSource>();
		}
		
		MyAnim = GetComponentInChildren<Animation>();
		MySpriteAnim = GetComponentInChildren<SpriteAnimsHelper>();
		MyMF = GetComponentInChildren<MeshFilter>();
		if(MyMF != null)
		{
			StartMesh = MyMF.mesh;
		}
		
		// The start clip plays only if no clip is already playing.
		if(MyAnim != null && !MyAnim.isPlaying && StartAnimClip!=string.Empty)
		{
			MyAnim.Play(StartAnimClip);
		}
		
		if(MySpriteAnim!=null && IdleSpriteAnim!=string.Empty)
		{
			MySpriteAnim.Play(IdleSpriteAnim);
		}
		
		if(InTransform!=null)
		{
			StartCoroutine ("ObjIn");
		}
		
		if(MyAudio != null)
		{
			MyAudio.clip = InAudioClip;
			MyAudio.PlayDelayed(inAudioDelay);
		}
	}
	
	/// <summary>
	/// A null touch reuses saveTouchPos. The Lerp factor Time.deltaTime*followSpeed is about 0.167
	/// at 60 fps with speed 10, so the piece trails the finger.
	/// </summary>
	void MoveObj(VirtualTouch.VTouch touch)
	{
		if(touch!=null)
		{
			saveTouchPos = touch.position;
		}
		Vector3 tVec = Camera.main.ScreenToWorldPoint(saveTouchPos);
		tVec.z = TestDepth-2;
		
		MyTransform.position = Vector3.Lerp(MyTransform.position,tVec,Time.deltaTime*followSpeed);
	    
		
		if(dropSurfaceTransform == null)
		{
			Vector3 goalPos = MoveToTransform.position;
			goalPos.z = tVec.z;
			
			float dist = (MyTransform.position - goalPos).sqrMagnitude;
			dist -= distToHitGoal*distToHitGoal;
			
			Vector3 worldZero = Camera.main.ScreenToWorldPoint(Vector3.zero);
			float maxDist = worldZero.x;
			maxDist = Mathf.Abs(maxDist);
			maxDist *= maxDist;
			
			// Example: worldZero.x = -5 gives maxDist 25; a squared distance of 13 minus 0.5625
			// gives about 0.5, so the rotation is halfway. Inside the goal radius the value is
			// negative, clamps to 0, and the goal rotation is used in full.
			float rotLerp = Mathf.Clamp01(dist/maxDist);
			MyTransform.rotation = Quaternion.Lerp(saveRot,MoveToTransform.rotation,1-rotLerp);
			
			if(shouldSnap)
			{
				// Recomputed without the radius subtraction so it can be tested against the
				// squared radius.
				dist = (MyTransform.position-goalPos).sqrMagnitude;
				if(dist <= distToHitGoal*distToHitGoal)
				{
					// MoveToGoalPos sets busy before its first yield, so callers see busy right
					// after this returns.
					StartCoroutine(MoveToGoalPos());
				}
			}
		}
	}
	
	protected override void OnTouchBegin (VirtualTouch.VTouch touch)
	{
		if(busy == true)
		{
			return;	
		}
		
		hasBeenPicked = true;
		// Stopping ObjIn early leaves saveLoc at the InTransform pose set in Awake. Both
		// coroutines stopped here were started by name, which stopping by name needs.
		StopCoroutine("ObjIn");
		if(MyAnim != null && MyAnim.IsPlaying(StartAnimClip))
		{
			MyAnim.Stop();
		}
		
		isPicked = true;
		
		MoveObj(touch);
		
		if(MyAudio != null && PickAudioClips!=null && PickAudioClips.Length>0)
		{
			MyAudio.clip = PickAudioClips[Random.Range (0,PickAudioClips.Length)];
			MyAudio.Play();
		}
		
		StopCoroutine("ResetObjPos");
		if(MySpriteAnim != null && PickSpriteAnim!=string.Empty)
		{
			MySpriteAnim.Play(PickSpriteAnim);
		}
		else if(MyMF && PickMesh != null)
		{
			MyMF.mesh = PickMesh;
		}
	}

	
	protected override void OnTouchMove (VirtualTouch.VTouch touch)
	{
		if(busy == true)
		{
			return;	
		}
		
		MoveObj(touch);
	}

	
	protected override void OnTouchHold (VirtualTouch.VTouch touch)
	{
		if(busy == true)
		{
			return;	
		}
		
		MoveObj(touch);
	}
	

	protected override void OnTouchFinish (VirtualTouch.VTouch touch)
	{
		if(busy == true)
		{
			return;	
		}
		
		isPicked = false;
		
		MoveObj(touch);
		
		// A snap in that last move has already sent the piece to its goal.
		if(busy == true)
		{
			return;	
		}
		
		bool hitTarget = false;
		
		if(dropSurfaceTransform != null)
		{
			// The drop point is put on the surface's plane and into its local space, so a rotated
			// or scaled box still tests right.
			Vector3 dropPos = MyTransform.position;
			dropPos.z = dropSurfaceTransform.position.z;
			Vector3 dropPosInBoundsSpace = dropSurfaceTransform.InverseTransformPoint(dropPos);
			if(dropSurfaceBounds.Contains(dropPosInBoundsSpace))
			{
				StartCoroutine(MoveToGoalPos());
				hitTarget = true;
			}
		}
		else
		{
			Vector3 goalPos = MoveToTransform.position;
			// Only the in-plane distance counts; depth is ignored.
			goalPos.z = MyTransform.position.z;
			float dist = (MyTransform.position-goalPos).sqrMagnitude;
			
			if(dist <= distToHitGoal*distToHitGoal)
			{
				StartCoroutine(MoveToGoalPos());
				hitTarget = true;
			}
		}
		
		if(!hitTarget)
		{
			// A hanging piece stays where it was let go, and Update keeps easing it toward the
			// last touch.
			if(!shouldHangInAir)
			{
				StartCoroutine("ResetObjPos");
			}
			
			if(MyAudio != null)
			{
				MyAudio.clip = CancelAudioClip;
				MyAudio.Play();
			}
			
			if(MySpriteAnim!=null && IdleSpriteAnim!=string.Empty)
			{
				MySpriteAnim.Play(IdleSpriteAnim);
			}
			else if(MyMF && StartMesh != null)
			{
				MyMF.mesh = StartMesh;
			}
		}
	}
	
	void Update()
	{
		if(!busy && !isPicked && hasBeenPicked && shouldHangInAir)
		{
			MoveObj(null);
		}
	}
	
	/// <summary>
	/// Eases from the current pose to InTransform over inTime. Capping at 1 ends the loop, and the
	/// reached pose becomes the rest pose.
	/// </summary>
	IEnumerator ObjIn()
	{
		Vector3 posA = MyTransform.position;
		Quaternion rotA = MyTransform.rotation;
		float timeA = Time.time;
		float deltaTime = 0.0f;
		float lerpVal = 0.0f;
		
		while(lerpVal < 1.0f)
		{	
			deltaTime = Time.time-timeA;	
			lerpVal = (float)Cubic.EaseOut(deltaTime,0,1,inTime);
			lerpVal = Mathf.Min(1.0f,lerpVal);
			
			MyTransform.position = Vector3.Lerp(posA,InTransform.position,lerpVal);
			MyTransform.rotation = Quaternion.Lerp(rotA,InTransform.rotation,lerpVal);
			
			yield return null;
		}
		
		saveLoc = MyTransform.position;
		saveRot = MyTransform.rotation;
	}
	
	/// <summary>
	/// Sets busy so no touch can interrupt, then eases to OutTransform over outTime and destroys
	/// the object.
	/// </summary>
	IEnumerator ObjOut()
	{
		busy = true;
		Vector3 posA = MyTransform.position;
		Vector3 posB = OutTransform.position;
		Quaternion rotA = MyTransform.rotation;
		Quaternion rotB = OutTransform.rotation;
		float timeA = Time.time;
		float deltaTime = 0.0f;
		float lerpVal = 0.0f;
		
		while(lerpVal < 1.0f)
		{	
			deltaTime = Time.time-timeA;	
			lerpVal = (float)Cubic.EaseIn(deltaTime,0,1,outTime);
			lerpVal = Mathf.Min(1.0f,lerpVal);
			
			MyTransform.position = Vector3.Lerp(posA,posB,lerpVal);
			MyTransform.rotation = Quaternion.Lerp(rotA,rotB,lerpVal);
			
			yield return null;
		}
		
		Destroy(gameObject);
	}
	
	/// <summary>
	/// A fixed 0.25 second eased return to the rest pose.
	/// </summary>
	IEnumerator ResetObjPos()
	{
		Vector3 startPos = MyTransform.position;
		Quaternion startRot = MyTransform.rotation;
		float resetTime = 0.25f;
		float timeA = Time.time;
		float deltaTime = 0f;
		float lerpVal = 0f;
		
		while(lerpVal < 1.0f)
		{
			deltaTime = Time.time-timeA;
			lerpVal = (float)Cubic.EaseInOut(deltaTime,0,1,resetTime);
			lerpVal = Mathf.Min(1.0f,lerpVal);
			
			MyTransform.position = Vector3.Lerp(startPos,saveLoc,lerpVal);
			MyTransform.rotation = Quaternion.Lerp(startRot,saveRot,lerpVal);
			
			yield return null;
		}
	}
	
	/// <summary>
	/// The target is read each frame, so a moving FinishTransform or MoveToTransform is followed.
	/// </summary>
	IEnumerator MoveToGoalPos()
	{
		busy = true;
		isPicked = false;
		Vector3 posA = MyTransform.position;
		Quaternion rotA = MyTransform.rotation;
		float timeA = Time.time;
		float deltaTime = 0f;
		float lerpVal = 0f;
		
		while(lerpVal < 1.0f)
		{
			deltaTime = Time.time-timeA;
			lerpVal = (float)Cubic.EaseInOut(deltaTime,0,1,0.25f);
			lerpVal = Mathf.Min(1.0f,lerpVal);
			
			if(FinishTransform!=null)
			{
				MyTransform.position = Vector3.Lerp(posA,FinishTransform.position,lerpVal);
				MyTransform.rotation = Quaternion.Lerp(rotA,FinishTransform.rotation,lerpVal);
			}
			else
			{
				MyTransform.position = Vector3.Lerp(posA,MoveToTransform.position,lerpVal);
				MyTransform.rotation = Quaternion.Lerp(rotA,MoveToTransform.rotation,lerpVal);
			}
			
			yield return null;
		}
		
		if(MyAudio != null)
		{
			MyAudio.clip = CorrectAudioClip;
			MyAudio.Play();
		}
		
		// Example: correctDelay 0.5 and a 1.2 second sprite animation give 1.7 seconds for the
		// callback.
		float clipLen = correctDelay;
		
		if(MySpriteAnim!=null && CorrectSpriteAnim!=string.Empty)
		{
			MySpriteAnim.Play(CorrectSpriteAnim);
			clipLen += MySpriteAnim.GetLengthSeconds();
		}
		else if(MyMF && CorrectMesh != null)
		{
			MyMF.mesh = CorrectMesh;
		}
		
		if(CorrectCallback!=null)
		    CorrectCallback(clipLen);
	}

	public float FinishThis()
	{
		if(MyAudio != null)
		{
			MyAudio.clip = FinishAudioClip;
			MyAudio.Play();
		}
		
		if(MyAnim != null && FinishAnimClip!=string.Empty)
		{
			MyAnim.Play(FinishAnimClip);
			Destroy(gameObject,MyAnim[FinishAnimClip].length);
			return MyAnim[FinishAnimClip].length;
		}
		else if(OutTransform != null)
		{
			StartCoroutine(ObjOut());
			return outTime;
		}
		
		//fall back, just destroy over time
		float len = 0.0f;
		if(MyAudio.isPlaying)
		{
			len = MyAudio.clip.length;
			
			Renderer [] allRen = GetComponentsInChildren<Renderer>();
			foreach(Renderer rr in allRen)
			{
				rr.enabled = false;
			}
		}
		
		Destroy(gameObject,len);
		
		return 0.0f;
	}
	
	/// <summary>
	/// TestPos is refreshed to the piece's current screen position before the base hit test, so
	/// touches track the moving piece.
	/// </summary>
	protected override void MyTouchTest (VirtualTouch.VTouch touch)
	{
		TestPos = Camera.main.WorldToScreenPoint(MyTransform.position);
		base.MyTouchTest (touch);	
	}
}
