using VTouch = VirtualTouch.VTouch;
using UnityEngine;
using System.Collections;

/// <summary>
/// Draggable piece that slides in, follows the touch, snaps onto MoveToTransform when released
/// within distToHitGoal, otherwise springs back to its rest pose.
/// </summary>
public class Bone : Touchable_Abstract {
	
	//PUBLIC
	public delegate void Correct(float waitTime);

	public Transform MoveToTransform;
	
	public float sizeToPick=1.0f;	//Depth will always be 0, so we transform the point 1 unit over X from screen coordinate 0,0
	
	public float distToHitGoal=0.5f;

	public float correctDelay=0.5f;		//How long before internal correct action
	
	public float inTime=1.5f;	//Time it takes to come in

	public float outTime=0.75f;	//Time it takes to go out
	
	public float followSpeed=10.0f;	//How fast we self-correct when (not picked && not transitioning). Should be fast so we can catch the touch and move to it
	
	public Transform InTransform;	//Position when it is new

	public Transform OutTransform;	//Position when it leaves
	
	public AudioClip[] PickAudioClips;
	
	public AudioClip CorrectAudioClip;
	
	public AudioClip FinishAudioClip;

	public AudioClip CancelAudioClip;
	
	public GameObject brokenBone;

	[HideInInspector]
	public bool isPicked;	//Don't show in editor, but should persist after load

	public Correct CorrectCallback;
	
	//PRIVATE
	private bool busy;

	private AudioSource MyAudio;
	private Transform MyTransform;
	private Vector3 saveLoc;
	private Quaternion saveRot;

	private void Awake() {
		MyTransform=transform;

		// Rest pose used by ResetObjPos; InTransform overrides it because ObjIn will end there.
		saveLoc=MyTransform.position;
		saveRot=MyTransform.rotation;

		if(InTransform!=null){
			saveLoc=InTransform.position;
			saveRot=InTransform.rotation;
		}
	}

	//OVERRIDES
	protected override void Start () {
		base.Start();

		//Touch
		var saveProj=Camera.main.ScreenToWorldPoint(Vector3.zero);
		// Screen-space width of sizeToPick world units at the screen's left edge, squared into the
		// touch radius.
		var saveProjX=Camera.main.WorldToScreenPoint(saveProj+Vector3.right*sizeToPick).x;
		TestDistSqr=saveProjX*saveProjX;
		TouchDepthTest=null;

		//Audio
		MyAudio=GetComponentInChildren<AudioSource>();
		
		//In transition if we have this
		if(InTransform!=null){
			StartCoroutine("ObjIn");
		}
	}

	//Take force for travel, take rotation for direction.
	void MoveBone(VTouch touch){
		var pos=Camera.main.ScreenToWorldPoint(touch.position);			//World from screen
			// Placed 2 units in front of TestDepth so the dragged piece is always on a fixed plane
			// regardless of the camera's projected z.
			pos.z=TestDepth-2;												//Set depth to test point by going back a bit
		MyTransform.position=Vector3.Lerp(MyTransform.position,pos,Time.deltaTime*followSpeed);	//Smooth correction delta
		
		//Rotate it towards the nail based on distance
		//Sqr Dist from nail
		var goalPos=MoveToTransform.position;
		goalPos.z=pos.z;
		// Subtracting sizeToPick squared makes the piece reach full goal rotation slightly before
		// touching the goal; the result can go negative, which the clamp turns into 0.
		var sqrDistToGoal=(MyTransform.position-goalPos).sqrMagnitude-sizeToPick*sizeToPick;
		//Get sqr of offscreen X
		var xProj=Camera.main.ScreenToWorldPoint(Vector3.zero).x;
		xProj=Mathf.Abs(xProj);
		xProj*=xProj;
		//Clamp
		var clampedDist=Mathf.Clamp01(sqrDistToGoal/xProj);
		//Lerp rotation
		MyTransform.rotation=Quaternion.Lerp(saveRot,MoveToTransform.rotation,1-clampedDist);
	}
	
	protected override void OnTouchBegin (VTouch touch) {
		if(busy)
			return;
		
		// A touch during the slide-in cancels it so the drag takes over at once.
		StopCoroutine("ObjIn");

		isPicked=true;
		MoveBone(touch);
		if(MyAudio!=null && PickAudioClips!=null && PickAudioClips.Length>0) {
			MyAudio.clip=PickAudioClips[Random.Range(0,PickAudioClips.Length)];
			MyAudio.Play();
		}

		// Stops a spring-back still running from an earlier release, otherwise it would fight the
		// drag.
		StopCoroutine("ResetObjPos");
	}
	
	protected override void OnTouchMove (VTouch touch) {
		if(busy)
			return;
		
		MoveBone(touch);
	}
	
	protected override void OnTouchHold (VTouch touch) {
		if(busy)
			return;
		
		MoveBone(touch);
	}
	
	protected override void OnTouchFinish (VTouch touch) {
		if(busy)
			return;
		
		//Generic move
		isPicked=false;
		MoveBone(touch);
		
		//Check distance
		var goalPos=MoveToTransform.position;
		goalPos.z=MyTransform.position.z;
		var sqrDistToGoal=(MyTransform.position-goalPos).sqrMagnitude;
		// Compared squared; with distToHitGoal 0.5 the release must land within 0.25 squared units
		// of the goal in x and y.
		if(sqrDistToGoal<=distToHitGoal*distToHitGoal){
			//Pickup nail!
			StartCoroutine(MoveToGoalPos());
		}else{
			//Wrong nail! Reset position
			StartCoroutine("ResetObjPos");
			
			if(MyAudio!=null) {
				MyAudio.clip=CancelAudioClip;
				MyAudio.Play();
			}
		}
	}
	
	IEnumerator ObjIn () {
		var savePos=MyTransform.position;
		var saveRot=MyTransform.rotation;
		
		var startTime=Time.time;
		var time=0f;
		var clampTime=0f;
		
		while(clampTime<1.0f) {
			time=Time.time-startTime;
			clampTime=(float)Cubic.EaseOut(time,0,1,inTime);
			clampTime=Mathf.Min(1.0f,clampTime);
			MyTransform.position=Vector3.Lerp(savePos, InTransform.position, clampTime);
			MyTransform.rotation=Quaternion.Lerp(saveRot, InTransform.rotation, clampTime);
			yield return null;
		}
		
		// Rest pose becomes wherever the slide-in ended, so later spring-backs return here.
		saveLoc=MyTransform.position;
		this.saveRot=MyTransform.rotation;
	}
	
	IEnumerator ObjOut () {
		// Set before moving out so touches are ignored while leaving and until destruction.
		busy=true;
		
		var savePos=MyTransform.position;
		var saveRot=MyTransform.rotation;
		
		var startTime=Time.time;
		var time=0f;
		var clampTime=0f;
		
		while(clampTime<1.0f) {
			time=Time.time-startTime;
			clampTime=(float)Cubic.EaseIn(time,0,1,outTime);
			clampTime=Mathf.Min(1.0f,clampTime);
			MyTransform.position=Vector3.Lerp(savePos, OutTransform.position, clampTime);
			MyTransform.rotation=Quaternion.Lerp(saveRot, OutTransform.rotation, clampTime);
			yield return null;
		}
		
		Destroy(gameObject);
		
	}

	IEnumerator ResetObjPos() {
		var from=MyTransform.position;
		var fromRot=MyTransform.rotation;
		
		var startTime=Time.time;
		var time=0f;
		var clampTime=0f;
		
		while(clampTime<1.0f) {
			time=Time.time-startTime;
			// Fixed quarter-second spring-back, independent of inTime and outTime.
			clampTime=(float)Cubic.EaseInOut(time,0,1,0.25);
			clampTime=Mathf.Min(1.0f,clampTime);
			MyTransform.position=Vector3.Lerp(from, saveLoc, clampTime);
			MyTransform.rotation=Quaternion.Lerp(fromRot, saveRot, clampTime);
			yield return null;
		}
		
		//transform.position is now expected to set by what the player has touched
	}

	IEnumerator MoveToGoalPos() {
		isPicked=false;
		// Blocks further touch handling for the rest of this piece's life; nothing clears it.
		busy=true;

		var from=MyTransform.position;
		var fromRot=MyTransform.rotation;
		
		var startTime=Time.time;
		var time=0f;
		var clampTime=0f;
		
		while(clampTime<1.0f) {
			time=Time.time-startTime;
			clampTime=(float)Cubic.EaseInOut(time,0,1,0.25);
			clampTime=Mathf.Min(1.0f,clampTime);
			MyTransform.position=Vector3.Lerp(from, MoveToTransform.position, clampTime);
			MyTransform.rotation=Quaternion.Lerp(fromRot, MoveToTransform.rotation, clampTime);
			yield return null;
		}

		//Set it to be in the pin now
		MyTransform.parent=MoveToTransform;

		if(MyAudio!=null) {
			MyAudio.clip=CorrectAudioClip;
			MyAudio.Play();
		}
		
		var waitTime=correctDelay;
		
		if(brokenBone){
			brokenBone.SetActive(false);
		}

		//done
		if(CorrectCallback !=null){
			CorrectCallback(waitTime);
		}

	}

	/// <summary>
	/// Plays the finish sound and removes the piece; returns how long the removal takes so callers
	/// can wait, 0 when it is destroyed at once.
	/// </summary>
	public float FinishThis(){
		if(MyAudio!=null) {
			MyAudio.clip=FinishAudioClip;
			MyAudio.Play();
		}

		if(OutTransform!=null){
			StartCoroutine(ObjOut());
			return outTime;
		}
		else{
			Destroy(gameObject);
			return 0f;
		}
	}
	
	//Test just screen position
	protected override void MyTouchTest (VTouch touch) {
		// Hit test uses the piece's screen position only, since TouchDepthTest is cleared in
		// Start.
		TestPos=Camera.main.WorldToScreenPoint(MyTransform.position);
		base.MyTouchTest (touch);
	}
}
