using UnityEngine;

public class FoodFly : Touchable_Abstract {
	// Turn
	public Vector2 TurnSpeeds;

	// Move
	public Vector2 MoveSpeeds;
	
	// Cached
	private Transform MyTransform;
	private AudioSource MyAudio;
	private Rigidbody2D myRB2D;
	private bool busy;
	private SpriteAnimsHelper MyAnim;

	// Picked Fly
	[HideInInspector]
	public bool isPicked;
	public float sizeToPick = 1;
	
	private void Awake() {
		MyTransform = transform;
		myRB2D = rigidbody2D;
	}
	
	protected override void Start () {
		base.Start ();
		
		// Get current radius stretched out in 3D world
		Vector3 current3D = Camera.main.ScreenToWorldPoint(Vector3.zero);
		float x = Camera.main.WorldToScreenPoint(current3D + Vector3.right * sizeToPick).x;
		// Pick radius in pixels, squared to match the distance test.
		TestDistSqr = x * x;
		
		// No depth, PLS!
		TouchDepthTest = null;
		
		MyAudio = GetComponentInChildren<AudioSource>();
		MyAnim = GetComponentInChildren<SpriteAnimsHelper>();
		
		// ZZZ's flying everywhere
		MyAnim.Play("Fly");
		
		// Play Sound
		if (MyAudio != null) MyAudio.PlayDelayed(Random.value);
	}

	protected override void OnTouchBegin(VirtualTouch.VTouch touch) {
		if (busy) return;

		isPicked = true;

		// Stop Sound
		if (MyAudio != null) MyAudio.Stop();
	
		// No wings
		MyAnim.Stop();
		MyAnim.SetFrame(0);
	}

	protected override void OnTouchFinish(VirtualTouch.VTouch touch) {
		if (busy) return;

		// Fly, zzZZZ's, fly	
		if (MyAudio != null) MyAudio.Play();
		
		// Wings go up again
		MyAnim.Play("Idle");
		
		isPicked = false;
	}
	
	private void FixedUpdate () {
		if (busy) return;
		// A held fly gets no force, so it stays where it was touched.
		if (isPicked) return;

		// Fling the little boogier round and weave like the VENT of fart
		myRB2D.AddForce(MyTransform.up * Random.Range(MoveSpeeds.x, MoveSpeeds.y));	
		myRB2D.AddTorque(Random.Range(TurnSpeeds.x, TurnSpeeds.y));
	}

	// OVERRIDE: Test middle of Fly
	protected override void MyTouchTest (VirtualTouch.VTouch touch) {
		TestPos = Camera.main.WorldToScreenPoint(MyTransform.position);
		base.MyTouchTest (touch);
	}
}
