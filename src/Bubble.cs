/*
 * A touchable 2D bubble drifts under random physics pushes until touched. A touch reports through
 * CorrectCallback, plays the child burst particles apart from the bubble, animates the scene
 * object found by name and destroys the bubble. Hits with objects tagged Bubble play a bounce
 * animation, and touch testing uses the bubble's screen position.
 */
using VTouch = VirtualTouch.VTouch;
using UnityEngine;
using System.Collections;

public class Bubble : Touchable_Abstract {
	
	//PUBLIC
	public delegate void Correct(float waitTime);

	public Correct CorrectCallback;
	
	public float moveSpeed=10.0f;
	
	public float forceInterval=0.25f;
	
	public float sizeToPick=1.0f;	//Depth will always be 0, so we transform the point 1 unit over X from screen coordinate 0,0
	
	//PRIVATE
	private GameObject animal;
	private Transform MyTransform;
	private Rigidbody2D myRB2D;

	private bool busy=false;

	private SkinnedMeshRenderer mySMR;
	private int blendShapeCount;
	
	private ParticleSystem burstPS;
	
	private Animation bounceAnim;

	void Awake(){
		animal = GameObject.Find("mus"); 
	    
		MyTransform=transform;
		myRB2D=rigidbody2D;
		
		//Blend shapes
		mySMR=GetComponentInChildren<SkinnedMeshRenderer>();
		if(mySMR) {
			var mesh=mySMR.sharedMesh;
			blendShapeCount=mesh.blendShapeCount;
		}
		
		//Particles
		burstPS=GetComponentInChildren<ParticleSystem>();

		//Initial push
		myRB2D.AddForce(Random.insideUnitCircle*moveSpeed*5.0f);
	}

	//OVERRIDES
	protected override void Start () {
		base.Start();
		
		//Touch
		var saveProj=Camera.main.ScreenToWorldPoint(Vector3.zero);
		var saveProjX=Camera.main.WorldToScreenPoint(saveProj+Vector3.right*sizeToPick).x;
		// The pick radius is the screen x of a point sizeToPick world units right of the
		// bottom-left corner's world point, squared. For example, 40 pixels gives 1600.
		TestDistSqr=saveProjX*saveProjX;
		TouchDepthTest=null;

		StartCoroutine(Force());
	}
	
	protected override void OnTouchBegin (VTouch touch) {
		if(busy)
			return;
		
		if(CorrectCallback !=null){
			CorrectCallback(1.0f);
		}
		
		if(burstPS) {
			animal.animation.CrossFade("musMinigameInteract", .2f);
     		animal.animation.CrossFadeQueued("musMinigameIdle", .3f, QueueMode.CompleteOthers);
			
			// Detaching lets the particles outlive the bubble destroyed below. They get their own
			// timed destroy after one duration.
			burstPS.transform.parent=null;
			burstPS.Play();
			Destroy(burstPS.gameObject,burstPS.duration);
		}
		
		Destroy(gameObject);
	}

	void OnCollisionEnter2D(Collision2D coll) {
		//Bubble bounce like what is seen in the videos
		if(coll.gameObject.tag == "Bubble") {
			mySMR.animation.CrossFade(mySMR.name+"Bounce",.2f);
			mySMR.animation.CrossFadeQueued(mySMR.name+"Bounce",.5f, QueueMode.CompleteOthers);
		}
	}

	IEnumerator Force(){
		// Pushes every forceInterval seconds, and the coroutine ends with the bubble.
		while(!busy){
			myRB2D.AddForce(Random.insideUnitCircle*moveSpeed);
			yield return new WaitForSeconds(forceInterval);
		}
	}
	
	//Test just screen position
	protected override void MyTouchTest (VTouch touch) {
		TestPos=Camera.main.WorldToScreenPoint(MyTransform.position);
		base.MyTouchTest (touch);
	}
}
