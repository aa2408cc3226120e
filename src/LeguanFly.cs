/*
 * Drives a fly that wanders under random physics forces and can be dragged by touch through a
 * spring joint. While held it sits on the PickedObjects layer with no bounce. Once FixedUpdate
 * finds it within sizeToPick of MoveToTransform, MoveToGoalPos eases it onto that point, fires the
 * spit and correct callbacks and flings it away under gravity. busy is never cleared, so each fly
 * is delivered once. Menu flies only fly and play sound, since every touch handler ignores them.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class LeguanFly : Touchable_Abstract {

	public AudioClip[] PickAudioClips;
	public AudioClip FlyAudioClip;
	public AudioClip[] CorrectAudioClips;

	public bool isMenuFly;
	private Collider2D flytrigger;
	private GameObject blockerGO;

	public float sizeToPick = 1.0f;
	public Transform MoveToTransform;

	public float correctDelay = 0.5f;

	public Vector2 TurnSpeeds = new Vector2(2.0f, 8.0f);
	public Vector2 MoveSpeeds = new Vector2(3.0f, 15.0f);

	Transform MyTransform;
	AudioSource MyAudio;

	Rigidbody2D myRB2D;

	Transform springT;
	SpringJoint2D mySpring;

	bool busy = false;

	SpriteAnimsHelper MyAnim;
	PhysicsMaterial2D physM;

	[HideInInspector] public bool isPicked = false;

	public float freeDrag = 6.0f, grabbedDrag = 2.0f;

	public delegate void Correct(float waitTime);
	public Correct CorrectCallback;
	public delegate void Grab(bool released);
	public Grab GrabCallback;
	public delegate void Spit();
	public Spit SpitCallback;

	private bool isPickedLayer = false;

	private float saveBounciness;

	void Awake() {
		MyTransform = transform;
		myRB2D = rigidbody2D;
	}

	protected override void Start() {
		base.Start();
		if(!isMenuFly) {
			// Converts sizeToPick from world units into pixels by projecting the world point at
			// the screen origin plus sizeToPick to the right; its x squared becomes the touch
			// distance threshold.
			Vector3 origin = Camera.main.ScreenToWorldPoint(Vector3.zero);
			Vector3 sizePoin = Camera.main.WorldToScreenPoint(origin + Vector3.right*sizeToPick);
			TestDistSqr = sizePoin.x * sizePoin.x;
			flytrigger = GameObject.Find("flytrigger").collider2D;
			blockerGO = GameObject.Find("blocker");
		}
		TouchDepthTest = null;

		MyAudio = this.GetComponentInChildren<AudioSource>();
		MyAnim = this.GetComponentInChildren<SpriteAnimsHelper>();
		myRB2D.drag = freeDrag;
		MyAnim.Play("Fly");
		if(MyAudio != null) {
			MyAudio.clip = FlyAudioClip;
			MyAudio.loop = true;
			if(isMenuFly) {
				MyAudio.Play();
			} else {
				MyAudio.volume = 0.3f;
				// Each fly starts its loop after its own random delay of up to 1 s, so flies in
				// one scene buzz out of step.
				MyAudio.PlayDelayed(Random.value);
			}
		}
		// A new material per fly means the bounciness changes made while holding it affect only
		// this collider, not the shared asset.
		physM = new PhysicsMaterial2D("FlyMat");
		physM.bounciness = this.collider2D.sharedMaterial.bounciness;
		physM.friction = this.collider2D.sharedMaterial.friction;
		this.collider2D.sharedMaterial = physM;
	}

	protected override void OnTouchBegin(VirtualTouch.VTouch touch) {
		if(isMenuFly) { return; }
		if(busy) { return; }
		isPicked = true;
		saveBounciness = this.collider2D.sharedMaterial.bounciness;
		this.collider2D.sharedMaterial.bounciness = 0;
		// The spring object is made on the first grab and reused; being kinematic, it pulls the
		// fly toward the touch point without being pulled back.
		if(springT == null) {
			GameObject springObj = new GameObject("springObj");
			springT = springObj.transform;
			mySpring = springObj.AddComponent<SpringJoint2D>();
			mySpring.anchor = Vector2.zero;
			mySpring.connectedAnchor = Vector2.zero;
			mySpring.distance = 0.0f;
			mySpring.dampingRatio = 0.25f;
			mySpring.frequency = 2.1f;
			springObj.rigidbody2D.isKinematic = true;
		}
		mySpring.connectedBody = myRB2D;
		myRB2D.drag = grabbedDrag;

		// The blocker is off for just one frame, as reactivateBlocker turns it back on after a
		// single yield.
		blockerGO.SetActive(false);
		StartCoroutine(reactivateBlocker());

		gameObject.layer = LayerMask.NameToLayer("PickedObjects");

		Vector3 touchPos = Camera.main.ScreenToWorldPoint(touch.position);
		touchPos.z = TestDepth;
		springT.position = touchPos;
		if(MyAudio != null && PickAudioClips != null && PickAudioClips.Length > 0) {
			MyAudio.volume = 1.0f;
			MyAudio.clip = PickAudioClips[Random.Range(0, PickAudioClips.Length)];
			MyAudio.loop = false;
			MyAudio.Play();
		}
		MyAnim.Stop();
		MyAnim.SetFrame(0);
		if(GrabCallback != null) {
			GrabCallback(true);
		}
	}

	IEnumerator reactivateBlocker() {
		yield return null;
		blockerGO.SetActive(true);
	}

	protected override void OnTouchMove(VirtualTouch.VTouch touch) {
		if(isMenuFly) { return; }
		if(busy) { return; }
		Vector3 touchPos = Camera.main.ScreenToWorldPoint(touch.position);
		touchPos.z = TestDepth;
		springT.position = touchPos;
	}

	protected override void OnTouchFinish(VirtualTouch.VTouch touch) {
		if(isMenuFly) { return; }
		if(busy) { return; }
		this.collider2D.sharedMaterial.bounciness = saveBounciness;
		if(MyAudio != null) {
			MyAudio.volume = 0.3f;
			MyAudio.clip = FlyAudioClip;
			MyAudio.loop = true;
			MyAudio.Play();
		}

		mySpring.connectedBody = null;
		myRB2D.drag = freeDrag;
		MyAnim.Play();
		// Released inside flytrigger, the fly keeps the PickedObjects layer; elsewhere it goes
		// back to Default.
		if(flytrigger.OverlapPoint(MyTransform.position)) {
			isPickedLayer = true;
		}
		else {
			gameObject.layer = LayerMask.NameToLayer("Default");
		}

		isPicked = false;
		if(GrabCallback != null) {
			GrabCallback(false);
		}
	}

	IEnumerator MoveToGoalPos() {
		isPicked = false;
		busy = true;
		// Any active grab is cut: the spring is detached and the body made kinematic so the eased
		// move is not fought by physics.
		if(mySpring) {
			mySpring.connectedBody = null;
		}
		myRB2D.isKinematic = true;

		Vector3 startPos = MyTransform.position;
		float animT = Time.time;
		float Timer = 0.0f;
		float perc = 0.0f;

		MyAnim.Stop();
		MyAnim.SetFrame(0);

		Vector3 moveToPos = MoveToTransform.position;
		moveToPos.z = MyTransform.position.z;

		if(SpitCallback != null) {
			SpitCallback();
		}

		while(perc < 1.0f) {
			Timer = Time.time - animT;
			perc = (float)Cubic.EaseIn(Timer, 0, 1, 0.25f);
			// perc is capped at 1 so the loop ends with the fly exactly on moveToPos.
			perc = Mathf.Min(1, perc);
			MyTransform.position = Vector3.Lerp(startPos, moveToPos, perc);
			yield return null;
		}

		if(MyAudio != null && CorrectAudioClips != null && CorrectAudioClips.Length > 0) {
			MyAudio.volume = 1.0f;
			MyAudio.clip = CorrectAudioClips[Random.Range(0, CorrectAudioClips.Length)];
			MyAudio.loop = false;
			MyAudio.Play();
		}

		float finishDelay = correctDelay;
		if(CorrectCallback != null) {
			CorrectCallback(finishDelay);
		}

		// After delivery the fly is launched up and right under gravity on the Ignore Raycast
		// layer, with a random integer torque from -15 to 14.
		myRB2D.isKinematic = false;
		this.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
		myRB2D.drag = 0.0f;
		myRB2D.angularDrag = 0.0f;
		myRB2D.gravityScale = 1.0f;
		myRB2D.AddForce(Vector2.up * 300f +  Vector2.right * 500f);
		myRB2D.AddTorque(Random.Range(-15, 15));
	}

	void FixedUpdate() {
		if(busy) { return; }
		if(!isMenuFly) {
			Vector3 childPos = MyTransform.position;
			Vector3 myPos = MoveToTransform.position;
			childPos.z = myPos.z; // plane depth
			float dist = (childPos - myPos).sqrMagnitude;
			// Squared distances are compared in the target's plane: with sizeToPick 1, anything
			// within 1 world unit starts delivery.
			if(dist <= (sizeToPick * sizeToPick)) {
				StartCoroutine(MoveToGoalPos());
			}
		}
		if(isPicked) { return; }
		// Unheld flies wander by pushing along their own up direction and spinning, with random
		// amounts from MoveSpeeds and TurnSpeeds each physics step.
		myRB2D.AddForce(MyTransform.up * Random.Range(MoveSpeeds.x, MoveSpeeds.y));
		myRB2D.AddTorque(Random.Range(TurnSpeeds.x, TurnSpeeds.y));
	}

	protected override void MyTouchTest(VirtualTouch.VTouch touch) {
		if(!isMenuFly)
		{
			// TestPos follows the fly's screen position before each base hit test.
			TestPos = Camera.main.WorldToScreenPoint(MyTransform.position);
			base.MyTouchTest(touch);
		}
	}
}
