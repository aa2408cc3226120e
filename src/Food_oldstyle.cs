/*
 * Food item set directly under the finger with no physics. It shrinks toward 0.75 scale as it
 * nears FeedTransform and, on release, arcs back to the position, scale and rotation saved at
 * Start. EatFood emits particles, jitters the pose, counts pieces down with the same per-frame
 * counter as Food, sets the sprite frame and destroys the object once no pieces remain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Food_oldstyle : Touchable_Abstract
{
	public Color[] ParticleColors = null;
	private int Pieces; // how many are left
	private int MaxPieces; // start count
	private int piecesThisFrame;
	
	public float rangeToHitFood = 1.0f;
	public int piecesPerFrame = 1;
	public float randomRotation = 20.0f;
	public float randomOffset = 0.1f;
	
	
	private Vector3 saveLocPos = Vector3.zero;
	private Vector3 saveHomePos, saveHomeScale;
	
	[HideInInspector]
	public Transform MyTransform = null;
	
	[HideInInspector]
	public Transform FeedTransform = null;
	
	private SpriteAnimsHelper MySpriteAnim = null;
	private ParticleSystem myPS = null;
	
	[HideInInspector]
	public bool foodGrabbed = false;
	private Quaternion saveRot;
	protected override void Start() 
	{
		base.Start();
		
		MyTransform = transform;
		
		saveRot = MyTransform.rotation;
		
		MySpriteAnim = GetComponentInChildren<SpriteAnimsHelper>();
		if(MySpriteAnim != null && MySpriteAnim.transform != MyTransform) {
			saveLocPos = MySpriteAnim.transform.localPosition;
		}
		
	 	// Captured once at Start; MoveFoodToPlate always flies back to these values.
	 	saveHomePos = MyTransform.position;
	 	saveHomeScale = MyTransform.localScale;
	 	 
		Vector3 testWorldLoc = Camera.main.ScreenToWorldPoint(Vector3.zero);
		// Turns rangeToHitFood into a squared pixel radius for the base touch test.
		float testScreenDist = Camera.main.WorldToScreenPoint(testWorldLoc + Vector3.right * rangeToHitFood).x;
		TestDistSqr = testScreenDist * testScreenDist;
		
		if (MySpriteAnim)
			MaxPieces = Pieces = MySpriteAnim.GetLengthFrames();
			
		piecesThisFrame = piecesPerFrame;
		
		// if we have a child with a particle system component, then
		// prepare that system for emission
		myPS = GetComponentInChildren<ParticleSystem>();
	}
	
	protected override void OnTouchBegin(VirtualTouch.VTouch touch)
	{
		// Adding forward * 2 gives the screen point a depth of 2, so the food sits 2 units in
		// front of the camera.
		Vector3 touchLocation = Camera.main.ScreenToWorldPoint(touch.position + Vector3.forward * 2);
		MoveIt(touchLocation);
	 	foodGrabbed = true;
	 	
	 	// Cancels a return flight in progress; the coroutine is stopped by name because it was
	 	// started by name.
	 	StopCoroutine("MoveFoodToPlate");
	}

	protected override void OnTouchMove(VirtualTouch.VTouch touch)
	{	
		Vector3 touchLocation = Camera.main.ScreenToWorldPoint(touch.position + Vector3.forward * 2);
		MoveIt(touchLocation);
	}
	private void MoveIt(Vector3 pos) {
		MyTransform.position = pos;	 		
		
		Vector3 targetLoc = FeedTransform.position;
		targetLoc.z = MyTransform.position.z;
		
	 	// Scale follows distance to the feed point times 0.35, clamped to 0.25..1. At distance 1,
	 	// it sits 35% of the way from 0.75 to home scale; from about 2.86 units out, it is at full
	 	// home scale.
	 	float t = Mathf.Clamp( (MyTransform.position - targetLoc).magnitude * 0.35f, 0.25f, 1);
	 	MyTransform.localScale = Vector3.Lerp(Vector3.one * 0.75f, saveHomeScale, t);
	}

	protected override void OnTouchFinish(VirtualTouch.VTouch touch)
	{
		foodGrabbed = false;
		StartCoroutine("MoveFoodToPlate"); // move the food towards it's home
	}
	
	/// <summary>
	/// elapsed grows by 2.5 per second, so the return takes 0.4 s. It follows a cubic Bezier whose
	/// control points sit 2 units above the start and home, giving an upward arc.
	/// </summary>
	IEnumerator MoveFoodToPlate() {
		Vector3 moveFrom;
		moveFrom = MyTransform.position;
		 
		Vector3 localLoc;
		localLoc = Vector3.zero;
		
		if( (MySpriteAnim != null) && (MySpriteAnim.transform != MyTransform) ) {
			localLoc = MySpriteAnim.transform.localPosition;
		}
		
		Quaternion saveMyRot = MyTransform.rotation;
		
		Vector3 MyStartPos = MyTransform.localScale;
		float elapsed = 0.0f;
		while (elapsed < 1.0f) {
		   
			elapsed = Mathf.Clamp01(elapsed + Time.deltaTime * 2.5f);
			
			Vector3 midPos = Bezier.Bezier3D(moveFrom, 
											moveFrom + Vector3.up * 2, 
											saveHomePos + Vector3.up * 2, 
											saveHomePos, 
											elapsed);
			
			
			MyTransform.position = midPos;	 		
	 		MyTransform.localScale = Vector3.Lerp(MyStartPos, saveHomeScale, elapsed);

	 		if(MySpriteAnim != null && MySpriteAnim.transform != MyTransform) {
				MySpriteAnim.transform.localPosition = Vector3.Lerp(localLoc, saveLocPos, elapsed);
			}
			
			MyTransform.rotation = Quaternion.Lerp(saveMyRot, saveRot, elapsed);
			
			yield return null;
		}		
		
	}
	
	protected override void MyTouchTest(VirtualTouch.VTouch touch)
	{
		TestPos = Camera.main.WorldToScreenPoint(MyTransform.position);
		base.MyTouchTest(touch);	
	}
	
	public bool EatFood(int eatPieces)
	{
		if(myPS != null) {
			myPS.transform.position = FeedTransform.position;
			
			// Emits one particle per remaining piece, each with a random color if colors are set;
			// 3 pieces left gives 3 particles.
			for(int i = 0; i < Pieces; ++i) {
				if(ParticleColors != null && ParticleColors.Length > 0)
					myPS.startColor = ParticleColors[ Random.Range(0, ParticleColors.Length)];
				myPS.Emit(1);
			}
		}
		
		MyTransform.Rotate(0, 0, Random.Range(-randomRotation, randomRotation));
		
		if(MySpriteAnim != null && MySpriteAnim.transform != MyTransform) {
			MySpriteAnim.transform.localPosition += (Vector3)Random.insideUnitCircle * randomOffset;
		}
		
		piecesThisFrame -= eatPieces;
		while(piecesThisFrame <= 0) {
			--Pieces;
			piecesThisFrame += piecesPerFrame;
		}
		// Clamped at zero, so the frame index below never exceeds MaxPieces.
		Pieces = Mathf.Max(0, Pieces);
		
		if(MySpriteAnim != null) {
			// The frame index is the number of pieces eaten.
			MySpriteAnim.SetFrame(MaxPieces - Pieces);
		}
		
		if(Pieces <= 0) {
			GameObject.Destroy(gameObject);
			return true;
		}
		
		return false;	
	}
}
