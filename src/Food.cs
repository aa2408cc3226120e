/*
 * Food item that the player drags by touch and that an animal eats bite by bite. A kinematic
 * spring body follows the finger and pulls the food's Rigidbody2D behind it. The Feed_Animal found
 * at Start calls EatFood for each bite, which lowers the piece count, switches to the matching
 * cached collider, advances the sprite frames and jitters the pose. testFinishFood does the same
 * counting without changing state. MoveToMouth sets busy, which makes the touch and eating
 * handlers ignore input, then moves and shrinks the food until KillThisFood destroys it and
 * reports it to the animal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Food : Touchable_Abstract
{
	public float pickSize = 1.0f;
	public int piecesPerFrame = 1;
	public float offsetAboveFinger = 0.5f;
	
	public float randomRotation = 10.0f;
	public Vector2 MaxRotation = new Vector2(-10,10);
	public float randomOffset = 0.1f;
	public float fixedAngle = 0;
	public bool useFixedAngle = false;
	
	public GameObject[] MyColliderCache = null;
	public AudioClip[] BiteSounds = null;
	public AudioClip[] CollisionSounds = null;
	public bool NeedToHoldForFeed = false;
	public bool singleBiteOverride = false;
	private int Pieces; // how many are left
	private int MaxPieces; // start count
	private int piecesThisFrame;

	private Vector3 saveLocPos = Vector3.zero;

	[HideInInspector]
	public Transform MyTransform = null;

	[HideInInspector]
	public Transform FeedTransform = null;

	private SpriteAnimsHelper MySpriteAnim = null;
	private ParticleSystem myPS = null;

	[HideInInspector]
	public bool foodGrabbed = false;
	
	private Rigidbody2D myRB2D = null;
	private Transform springT = null;
	private SpringJoint2D mySpring = null;
	[HideInInspector]
	public Collider2D curCollider = null;
	
	public float freeDrag = 0.5f;
	public float grabbedDrag = 7;
	
	public float freeAngDrag = 0.5f;
	public float grabbedAngDrag = 5;
	
	public float springDampingRatio = 1;
	public float springFrequency = 3;
	
	public float collisionSoundThreshold = 10;
	
	/// <summary>
	/// Makes sure a Rigidbody2D exists before Start and the touch handlers use myRB2D.
	/// </summary>
	void Awake() {
		myRB2D = rigidbody2D;
		if(myRB2D == null) {
			myRB2D = gameObject.AddComponent<Rigidbody2D>();
		}
	}
	
	protected override void Start()
	{
		base.Start();
		
		MyTransform = transform;
		
	 	// Converts pickSize from world units into a pixel distance: the world point under screen
	 	// origin, moved pickSize to the right, lands at that many pixels in x. If it lands at 80
	 	// px, TestDistSqr becomes 6400 for the base touch test.
	 	Vector3 testWorldLoc = Camera.main.ScreenToWorldPoint(Vector3.zero);
	 	Vector3 testWorldLoc2 = testWorldLoc + Vector3.right * pickSize;
	 	float testScreenDist = Camera.main.WorldToScreenPoint(testWorldLoc2).x;
		TestDistSqr = testScreenDist * testScreenDist;
		
		MySpriteAnim = GetComponentInChildren<SpriteAnimsHelper>();
		
		if (MySpriteAnim) {
			// Each animation frame is one piece, so Pieces counts down from the frame count.
			MaxPieces = Pieces = MySpriteAnim.GetLengthFrames();
			
			// Kept so MoveFoodBack can return the sprite child after EatFood's random offsets.
			if( MySpriteAnim.transform != MyTransform ) {
				saveLocPos = MySpriteAnim.transform.localPosition;
			}
		}
		
		// With zero pieces, the first EatFood that drains piecesThisFrame drops Pieces to -1 and
		// reports the food finished.
		if(singleBiteOverride) {
			MaxPieces = Pieces = 0;
		}
		
		piecesThisFrame = piecesPerFrame;
		
		// if we have a child with a particle system component, then
		// prepare that system for emission
		myPS = GetComponentInChildren<ParticleSystem>();
		
		// Pieces still equals MaxPieces here, so collider index 0 is the one activated.
		ActivateNewCollider();
		MyAnimal = FindObjectOfType(typeof(Feed_Animal)) as Feed_Animal;
		if(MyAnimal == null ) {
			Debug.LogError("No animal!");
		}
		
		// Passing true includes inactive children, so cached colliders that are switched off also
		// get audio and collision-sound setup.
		Collider2D[] childrenColliders = GetComponentsInChildren<Collider2D>(true);
		
		foreach(var b in childrenColliders) {
			
			if(b.audio == null) {
				b.gameObject.AddComponent<AudioSource>();
			}
			
			b.audio.volume = .3f;
			
			var cse = b.GetComponent<CollisionSoundEvent>();
			if(!cse) {
				cse = b.gameObject.AddComponent<CollisionSoundEvent>();
			}
			
			cse.CollisionSounds = CollisionSounds;
			// The threshold is handed over squared, so 10 becomes 100.
			cse.collisionSoundThresholdSQR = collisionSoundThreshold * collisionSoundThreshold;
		}
	}

	protected override void OnTouchBegin(VirtualTouch.VTouch touch)
	{
		if(busy == true) {
			return;
		}
		
	 	foodGrabbed = true;
	 	
	 	// The spring object is built on the first grab and reused for later grabs.
	 	if(springT == null) {
			GameObject newG = new GameObject("springObj");
			 		
			springT = newG.transform;
			
			mySpring = newG.AddComponent<SpringJoint2D>();
			mySpring.anchor = new Vector2(0, offsetAboveFinger);
			mySpring.connectedAnchor = Vector2.zero;
			mySpring.distance = 0;
			mySpring.dampingRatio = springDampingRatio;
			mySpring.frequency = springFrequency;
			
			// Adding the joint also added a Rigidbody2D; making it kinematic lets the finger
			// position drive it while the spring pulls the food.
			newG.rigidbody2D.isKinematic = true;
		}
		
		Vector3 springLoc = Camera.main.ScreenToWorldPoint(touch.position);
		// Keeps the spring body on the same depth as the touch test.
		springLoc.z = TestDepth;
		springT.position = springLoc;

		mySpring.connectedBody = myRB2D;
		
		// Higher drag while held damps the swing behind the finger.
		myRB2D.drag = grabbedDrag;
		myRB2D.angularDrag = grabbedAngDrag;
	 	
		// Freezes physics rotation so RotateIt alone sets the angle while the food is held.
		if(useFixedAngle) {
			myRB2D.fixedAngle = true;
			
			StartCoroutine("RotateIt");		 		
		}

	}

	/// <summary>
	/// Leaves exactly one cached collider active, chosen by pieces eaten and capped at the last
	/// entry. With MaxPieces 5, Pieces 2 and three colliders, the index is min(2, 3) = 2.
	/// </summary>
	private void ActivateNewCollider() {
			if(MyColliderCache != null) {
				foreach(GameObject g in MyColliderCache) {
					g.SetActive(false);
				}
				
				// the collider with the PieceIndex = 0 is the *highest* eating index
				// the collider with the PieceIndex = Length - 1 is the *lowest* eating index
				int PieceIndex = Mathf.Min(MyColliderCache.Length - 1, MaxPieces - Pieces);
				MyColliderCache[PieceIndex].SetActive(true);
				curCollider = MyColliderCache[ PieceIndex ].collider2D;
			}
	}

	/// <summary>
	/// Eases from the current rotation to fixedAngle over 0.25 s, with t clamped so the loop ends
	/// at 1. It is started by name so OnTouchFinish can stop it by name.
	/// </summary>
	IEnumerator RotateIt()
	{
		Quaternion saveRot = MyTransform.rotation;
		float startTime = Time.time;
	 	float t = 0;
	 	float time = 0;
	 	Quaternion desiredRot = Quaternion.Euler(0,0,fixedAngle);
		while(t < 1)
		{
	 		time = Time.time - startTime;
	 		t = (float)Cubic.EaseInOut(time, 0, 1, 0.25f);
	 		t = Mathf.Min(1, t);
	 		
	 		MyTransform.rotation = Quaternion.Lerp(saveRot, desiredRot, t);
			
			
	 		yield return null;
	 	}
	}

	/// <summary>
	/// Only the spring anchor moves; physics carries the food. springT comes from OnTouchBegin.
	/// </summary>
	protected override void OnTouchMove(VirtualTouch.VTouch touch)
	{	
		if(busy == true) {
			return;
		}
		
		Vector3 newTouchPos = Camera.main.ScreenToWorldPoint(touch.position); 
		newTouchPos.z = TestDepth;
		
		springT.position = newTouchPos;
	}

	protected override void OnTouchFinish(VirtualTouch.VTouch touch)
 	{
 		
 		if(busy == true) {
			return;
		}
		
 		foodGrabbed = false;
 		
		// Detaching leaves springObj alive for the next grab.
		mySpring.connectedBody = null;
		myRB2D.drag = freeDrag;
		myRB2D.angularDrag = freeAngDrag;
		
		if(useFixedAngle) {
			myRB2D.fixedAngle = false;
					
	 		StopCoroutine("RotateIt");
	 		
	 		// this is used if we started by using a fixed angle
	 		StartCoroutine(MoveFoodBack());
		}
		
 	}
 	
 	/// <summary>
 	/// Eases the sprite child back to its saved local position over 0.25 s, undoing the offsets
 	/// added by EatFood.
 	/// </summary>
 	IEnumerator MoveFoodBack() {
 		Vector3 moveFrom;
		moveFrom = Vector3.zero;		
		if( (MySpriteAnim != null) && (MySpriteAnim.transform != MyTransform) ) {
			moveFrom = MySpriteAnim.transform.localPosition;
		}
		
		float startTime = Time.time;
	 	float t = 0;
	 	float time = 0;
		while(t < 1)
		{
	 		time = Time.time - startTime;
	 		t = (float)Cubic.EaseInOut(time, 0, 1, 0.25f);
	 		t = Mathf.Min(1, t);	 		
	 		
	 		if( (MySpriteAnim != null) && (MySpriteAnim.transform != MyTransform) ) {
				MySpriteAnim.transform.localPosition = Vector3.Lerp(moveFrom, saveLocPos, t);
			}
			
	 		yield return null;
	 	}
 	}
	
	public AudioClip FetchBiteSound()
	{
		// Returns a random clip, or null when none are set.
		if((BiteSounds != null) && (BiteSounds.Length > 0))
			return BiteSounds[ Random.Range(0, BiteSounds.Length) ];
		
		return null;
	}
	
	public void MoveToMouth(float moveTime, Vector3 pos)
	{
		if(busy == true) {
			return;
		}
		
		// want to stop listening
		busy = true;
			
		// Kinematic stops physics from fighting the scripted move.
		myRB2D.isKinematic = true;
		
		foreach(GameObject g in MyColliderCache) {
			g.SetActive(false);
		}
		
		curCollider = null;
		
		// Both coroutines share moveTime; MoveFoodToMouth destroys the food when it arrives.
		StartCoroutine(MoveFoodToMouth(moveTime, pos));
		StartCoroutine(ScaleFoodDown(moveTime));
	}
	
	public bool BeingEaten(bool ignoreBusy = false) {
		if(ignoreBusy == true) {
			return eating;
		}
		
		// Reports false while busy unless ignoreBusy is set.
		return busy == false && eating;
	}
	private bool eating = false;
	
	public void SetEating(bool newEating) {
		if(busy == true) {
			return;
		}
		
		eating = newEating;
	}
	
	private void DoSomeParticles() {
		if(myPS != null) {
			// FeedTransform must be assigned by other code before bites or removal.
			myPS.transform.position = FeedTransform.position;
			myPS.Play();
		}
	}
	
	private void KillThisFood()
	{
		DoSomeParticles();
		
		if(myPS != null) {
			// Detached so the particles outlive the food, then destroyed after the system's
			// duration.
			myPS.transform.parent = null;
			GameObject.Destroy(myPS.gameObject, myPS.duration);
		}
		
		if(springT != null) {
			GameObject.Destroy(springT.gameObject);
		}
		
		// Destroy takes effect at the end of the frame, so AteFoodPiece still receives a live
		// object.
		GameObject.Destroy(gameObject);
		
		MyAnimal.AteFoodPiece( this );
	}
	
	private bool busy = false;
	
	protected override void MyTouchTest(VirtualTouch.VTouch touch)
	{
		if(busy == true) {
			return;
		}
	
		if(MyTransform == null) {
			return;
		}
		
		// Refreshed on every test because the food moves under physics.
		TestPos = Camera.main.WorldToScreenPoint(MyTransform.position);
		
		base.MyTouchTest(touch);	
	}
	
	private Feed_Animal MyAnimal = null;
	
	IEnumerator MoveFoodToMouth(float moveTime, Vector3 pos) {
		Vector3 moveFrom;
		float startTime = Time.time;
	 	float t = 0;
	 	float time = 0;
		
		moveFrom = MyTransform.position;
		
		while(t < 1)
		{
	 		time = Time.time - startTime;
	 		t = (float)Cubic.EaseInOut(time, 0, 1, moveTime);
	 		t = Mathf.Min(1, t);
	 		
	 		MyTransform.position = Vector3.Lerp(moveFrom, pos, t);
	 		
	 		yield return null;
	 	}
	 	
	 	// Runs once the lerp reaches the target.
	 	KillThisFood();
	}
	
	IEnumerator ScaleFoodDown(float moveTime) {
		Vector3 moveFrom;
		 
		// Shrinking takes the last scaleTime of the move. For moveTime 1, it waits 0.75 s and then
		// shrinks to quarter scale over 0.25 s; for moveTime 0.1, it shrinks over the whole 0.1 s.
		float scaleTime = Mathf.Min(0.25f, moveTime);
		yield return new WaitForSeconds(moveTime - scaleTime);
		
		moveFrom = MyTransform.localScale;
		
		float startTime = Time.time;
	 	float t = 0;
	 	float time = 0;
		while(t < 1)
		{
	 		time = Time.time - startTime;
	 		t = (float)Cubic.EaseInOut(time, 0, 1, scaleTime);
	 		t = Mathf.Min(1, t);
	 		MyTransform.localScale = Vector3.Lerp(moveFrom, Vector3.one * 0.25f, t);
	 		
	 		yield return null;
	 	}
	}
	
	/// <summary>
	/// Repeats EatFood's counting on copies. With piecesPerFrame 2, piecesThisFrame 2, Pieces 0 and
	/// eatPieces 3, the counter goes to -1, Pieces goes to -1 and the counter refills to 1, so it
	/// returns true.
	/// </summary>
	public bool testFinishFood(int eatPieces) {
		int testpiecesThisFrame = piecesThisFrame;
		testpiecesThisFrame -= eatPieces;
		
		int testPieces = Pieces;
		
		while(testpiecesThisFrame <= 0) {
			--testPieces;
			testpiecesThisFrame += piecesPerFrame;
		}
		
		if(testPieces < 0) {
			return true;
		}
		return false;
	}
	
	public bool MaxPiecesNotOne() {
		return MaxPieces > 1;
	}
	
	/// <summary>
	/// Bites drain piecesThisFrame, and each time it reaches zero or below, one piece is lost and
	/// the counter refills. With piecesPerFrame 1 and eatPieces 2, the counter goes 1 to -1, then
	/// refills through 0 to 1 while two pieces are lost. The return is true once Pieces is
	/// negative; the food is not destroyed here.
	/// </summary>
	public bool EatFood(int eatPieces)
	{	
		// Remembered so the animation advances by the number of pieces just lost.
		int lastPieceIndex = Pieces;
		
		piecesThisFrame -= eatPieces;
		while(piecesThisFrame <= 0) {
			--Pieces;
			piecesThisFrame += piecesPerFrame;
		}
		
		SetEating(false);
		
		ActivateNewCollider();
		
		if( (MySpriteAnim != null) && (singleBiteOverride == false) ) {
			MySpriteAnim.AdvanceAnimation(lastPieceIndex - Pieces);
		}
		
		DoSomeParticles();
		
		MyTransform.Rotate(0, 0, Random.Range(-randomRotation, randomRotation));
		
		if(useFixedAngle) {
			Vector3 curEuler = MyTransform.eulerAngles;
			
			// Maps z into the -180..180 range before clamping: 350 becomes -10, which stays inside
			// (-10, 10).
			if(curEuler.z > 180.0f) {
				curEuler.z -= 360.0f;
			}
			
			curEuler.z = Mathf.Clamp(curEuler.z, MaxRotation.x, MaxRotation.y);
			
			MyTransform.eulerAngles = curEuler;
		}
		
		if(MySpriteAnim != null) {
				// The same offset moves the sprite and every cached collider, so the hit shapes
				// follow the drawn sprite.
				Vector3 offset = (Vector3)Random.insideUnitCircle * randomOffset;
				MySpriteAnim.transform.localPosition += offset;
				
				foreach(var g in MyColliderCache) {
					g.transform.localPosition += offset;
				}
		}
		
		if(Pieces < 0) {
			return true;
		}
		
		return false;	
	}
}
