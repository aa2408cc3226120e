using UnityEngine;
using System.Collections;

public class FlaskNew : Touchable_Abstract {
	public delegate void Grab(bool isGrabbed);
	public delegate void Correct(float waitTime);
	
	// Spider check
	private Heal_Spider mySpider;
	
	// Position
	public Transform InTransform;     // Transform Flask is at start
	public Transform OutTransform;    // Transform Flask goes when used up

	// Times
	public float startDelay = 2;   // Waiting for settling, then call ObjIn
	public float inTime = 1.5f;    // ... to InTransorm
	public float outTime = 0.75f;	 // InTransorm to ... for EaseIn type movement
	public float followSpeed = 10; // Must be more than 0 to smoothly follow
	
	//Rotation of Flask
	private Vector3 prevPos = Vector3.zero;             // Previous Flask position
	private Vector3 saveTouchPos = Vector3.zero;
	
	//Picked Flask
	public float sizeToPick = 1.5f;                            // Pixel Area around flask, you can pick from
	[HideInInspector]
	public bool isPicked;                       // Flask is being picked?
	private bool busy;                          // Doing something, don't know...?
	private bool hasBeenPicked;                 // Has been picked at least once
	private bool isFinished;                    // The level-action part has been finished
	public Mesh PickedMesh;                     // Must assign the mesh when picked to a different one
	
	// Drops
	public Transform spawnDropsTransform;
	public GameObject DropPrefab;               // Drop to spawn when picked
	public float liquidDelay = 0.25f;           // Minimal waiting time, until new Drop can be spawned
	
	// Flask
	private Transform MyTransform;      // Cached own Transform
	private MeshFilter MyMF;            // Own mesh filter, when mesh is changed
	private Mesh StartMesh;             // First mesh to save
	
	
	// AUDIO
	public AudioClip InAudioClip; // Flask enter
	public AudioClip[] PickAudioClips; // Flask picked (random)
	public AudioClip CorrectAudioClip; // Correct lotion unused!!!
	public AudioClip FinishAudioClip; // lotion empty
	public AudioClip CancelAudioClip; // drop lotion
	public float inAudioDelay;
	public AudioSource MainAudioSource; // Main source for Flask re-placement
	public AudioSource DripAudioSource; // Drip Source for Drip Loop

	// Start and save values
	private Vector3 saveLoc;
	private Quaternion saveRot;
	private float saveDiff;
	private bool decreased;

	// Sprite
	private SpriteAnimsHelper LiquidSpriteAnim;

	// Callbacks, to always work
	public Grab GrabCallback;
	public Correct CorrectCallback;

	private void Awake() {
		// Cache transform
		MyTransform = transform;
		// Save Start Position
		saveLoc = MyTransform.position;
		// .. and rotation
		saveRot = MyTransform.rotation;
		// IntTransform avilable?
		if (InTransform != null) {
			// Save these
			saveLoc = InTransform.position;
			saveRot = InTransform.rotation;
		}
	}
	
	protected override void Start() {
		base.Start();
	
		// Get current radius stretched out in 3D world
		Vector3 current3D = Camera.main.ScreenToWorldPoint(Vector3.zero);
		// Turns the world-space pick radius into pixels measured from the screen origin;
		// TestDistSqr is kept squared so the touch test can skip a square root.
		float x = Camera.main.WorldToScreenPoint(current3D + Vector3.right * sizeToPick).x;
		TestDistSqr = x * x;

		// Get Meshfilter and Mesh to "restore" mesh after picking
		MyMF = GetComponentInChildren<MeshFilter>();
		if (MyMF != null) {
			StartMesh = MyMF.mesh;
		}
		
		// Is IN defined?
		if (InTransform != null) {
			// Start sequence
			StartCoroutine("StartDelay");
		}
		
		// Make Liquid spring = normal
		LiquidSpriteAnim = GetComponentInChildren<SpriteAnimsHelper>();
		if (LiquidSpriteAnim != null) {
			LiquidSpriteAnim.Play("Idle");
		}
		
		// Enter
		if (MainAudioSource != null) {
			MainAudioSource.clip = InAudioClip;
			MainAudioSource.PlayDelayed(inAudioDelay);
		}		
		
		// May be null; the spider-related branches then use CorrectCallback instead.
		mySpider = FindObjectOfType(typeof(Heal_Spider)) as Heal_Spider;
	}
	
	protected override void OnTouchBegin (VirtualTouch.VTouch touch) {
		// If busy, you can't pick this
		if (busy) return;

		// It has been picked once
		hasBeenPicked = true;

		// Called twice, because of "IN-position handling"
		StopCoroutine("StartDelay");
		StopCoroutine("ObjIn");
		
		// We are picked now!
		isPicked = true;

		// Hack: Put over overlays by 'jumping' in Z
		prevPos = MyTransform.position;
		// And rotate it correct, to avoid flickering
		MoveIt(touch);
		
		// Do we have a mesh attached?
		if (MyMF && PickedMesh != null) {
			// Change mesh to default or their defined one
			MyMF.mesh = PickedMesh;
		}
		
		// Play picking sound
		if (MainAudioSource != null && PickAudioClips != null && PickAudioClips.Length > 0) {
			MainAudioSource.clip = PickAudioClips[Random.Range(0, PickAudioClips.Length)];
			MainAudioSource.Play();
		}

		// Set animation
		if (LiquidSpriteAnim != null) {
			LiquidSpriteAnim.Play("Squeeze");
		}
		
		// Stop resetting this
		StopCoroutine("ResetObjPos");
		// Start spitting out drops (of nothing? WTF?)
		StartCoroutine("DropSome");
		
		// Now some callback stuff. It always works, even when I don't use it =)
		if (GrabCallback != null) {
			GrabCallback(true);
		}
		
	}
	
	private void MoveIt(VirtualTouch.VTouch touch) {
		// Falls back to the last stored touch position when called with null, so Update can keep
		// easing after release.
		Vector3 trueTouch = saveTouchPos;
		
		// Save touch position
		if (touch != null) {
			trueTouch = touch.position;
			saveTouchPos = trueTouch;
		}

		// Touch to World
		trueTouch = Camera.main.ScreenToWorldPoint(trueTouch);
		// Change Z to be always on top
		trueTouch.z = TestDepth - 2;
		// Apply to transform
		MyTransform.position = Vector3.Lerp(MyTransform.position, trueTouch, Time.deltaTime * followSpeed);
		
		// Calculate new orientation
		float diff = prevPos.x - MyTransform.position.x;
		// The x change per frame is tiny in world units, so it is scaled by 100 to read as degrees
		// of tilt.
		diff *= 100;
		
		// Holds the tilt at its last value for one frame when the swing turns round, so the flask
		// pauses before leaning the other way.
		if (decreased) {
			if (saveDiff > diff) {
				decreased = false;
				diff = saveDiff;
			}
		} else {
			if (saveDiff < diff) {
				decreased = true;
				diff = saveDiff;
			}
		}
		// Eases the tilt from the previous step's value toward the new one, so one jerky frame
		// cannot snap the flask round.
		float saveAngle = Mathf.Lerp(saveDiff, diff, Time.deltaTime * followSpeed);
		float saveAngleSign = (saveAngle < 0) ? -1 : 1;
		// Clamps the tilt to 15 degrees either way while keeping its sign; a raw value of -40
		// becomes -15.
		saveAngle = Mathf.Min(Mathf.Abs(saveAngle), 15);
		saveAngle *= saveAngleSign;
		MyTransform.eulerAngles = new Vector3(0, 0, saveAngle);
		
		// Save positions
		saveDiff = diff;
		prevPos = MyTransform.position;
	}
	
	private void Update() {
		// If is picked, yes, this too!
		// We need it, cause mouse is moving
		if (isPicked == false && !busy && hasBeenPicked) {
			// Keeps easing the flask toward the last touch point after release; the hasBeenPicked
			// check keeps it still before the first grab.
			MoveIt(null);
		}
	}
	
	protected override void OnTouchMove(VirtualTouch.VTouch touch) {
		if (busy) return;

		MoveIt(touch);
	}
	
	protected override void OnTouchHold(VirtualTouch.VTouch touch) {
		if (busy) return;

		MoveIt(touch);
	}
	
	protected override void OnTouchFinish(VirtualTouch.VTouch touch) {
		if (busy) return;

		// We are not picked anymore
		isPicked = false;
		
		// Callback stuff! Yes!
		if (GrabCallback != null) {
			GrabCallback(false);
		}

		// Now see, if I handle stuff here or what...
		if (mySpider) {
			// Finishes on release once the spider has no eyes left, since FinishThis bails out
			// while the flask is still held.
			if (mySpider.eyesAmount <= 0) FinishThis();
		}
		// Honours a FinishThis call that came in while the flask was held and so returned early.
		if (isFinished) FinishThis();
		// A finishing flask keeps its finish sound and look.
		if (busy) return;
		
		// Reset Flask-Mesh
		if (MyMF && StartMesh != null) {
			MyMF.mesh = StartMesh;
		}
		
		// Play re-place Sound
		if (MainAudioSource != null && CancelAudioClip != null) {
			MainAudioSource.clip = CancelAudioClip;
			MainAudioSource.Play();
		}
		
		// Play normal animation
		if (LiquidSpriteAnim != null) {
			LiquidSpriteAnim.Play("Idle");
		}
		
		// Stop with drip spitting
		StopCoroutine("DropSome");
		
	}

	private IEnumerator DropSome() {
		// Get out with this funtion
		while (isPicked) {
			// Spawn stuff in here!
			if (DropPrefab && spawnDropsTransform) {
				Instantiate(DropPrefab, spawnDropsTransform.position, spawnDropsTransform.rotation);
				if (DripAudioSource != null) {
					DripAudioSource.Play();
				}
			}
			// Wait a delay, until next one spawns
			yield return new WaitForSeconds(liquidDelay);
		}
	}
	
	private IEnumerator ObjIn() {
		// Save the 2 Values, to animate the transform
		Vector3 position = MyTransform.position;
		Quaternion rotation = MyTransform.rotation;
		float timeStart = Time.time;
		float diffTime = 0;
		float percTime = 0;
		
		while (percTime < 1) {
			// Calculate tweens
			diffTime = Time.time - timeStart;
			percTime = (float)(Cubic.EaseOut(diffTime, 0, 1, inTime));
			// Clamped so the ease result never overshoots the target; the loop ends on the frame
			// it reaches 1.
			percTime = Mathf.Min(1, percTime);
			
			// Animate Transform
			MyTransform.position = Vector3.Lerp(position, InTransform.position, percTime);
			MyTransform.rotation = Quaternion.Lerp(rotation, InTransform.rotation, percTime);
			yield return null;
		}
		
		// Save this as IN position
		saveLoc = MyTransform.position;
		saveRot = MyTransform.rotation;
	}
	
	private IEnumerator StartDelay() {
		yield return new WaitForSeconds(startDelay);
		StartCoroutine("ObjIn");
	}
	
	private IEnumerator ObjOut() {
		// Blocks all touch handling while leaving, as the object is destroyed at the end.
		busy = true;

		// Save the 2 Values, to animate the transform
		Vector3 position = MyTransform.position;
		Quaternion rotation = MyTransform.rotation;
		float timeStart = Time.time;
		float diffTime = 0;
		float percTime = 0;
		
		while (percTime < 1) {
			// Calculate tweens
			diffTime = Time.time - timeStart;
			percTime = (float)(Cubic.EaseIn(diffTime, 0, 1, outTime));
			percTime = Mathf.Min(1, percTime);
			
			// Animate Transform
			MyTransform.position = Vector3.Lerp(position, OutTransform.position, percTime);
			MyTransform.rotation = Quaternion.Lerp(rotation, OutTransform.rotation, percTime);
			yield return null;
		}
		
		Destroy(gameObject);
	}
	
	private IEnumerator ResetObjPos() {
		// Save the 2 Values, to animate the transform
		Vector3 position = MyTransform.position;
		Quaternion rotation = MyTransform.rotation;
		float timeStart = Time.time;
		float diffTime = 0;
		float percTime = 0;
		
		while (percTime < 1) {
			// Calculate tweens
			diffTime = Time.time - timeStart;
			// Fixed 0.4 second ease back to the saved rest position and rotation.
			percTime = (float)(Cubic.EaseInOut(diffTime, 0, 1, 0.4f));
			percTime = Mathf.Min(1, percTime);
			
			// Animate Transform
			MyTransform.position = Vector3.Lerp(position, saveLoc, percTime);
			MyTransform.rotation = Quaternion.Lerp(rotation, saveRot, percTime);
			yield return null;
		}
	}
	
	public float FinishThis() {
		// Set before the busy and picked checks so a deferred finish is picked up when the touch
		// ends.
		isFinished = true;
		// If busy, you can't pick this
		if (busy) return 0;
		if (isPicked) return 0;

		// Play finish audio clip
		if (MainAudioSource != null) {
			MainAudioSource.clip = FinishAudioClip;
			MainAudioSource.volume = 1;
			MainAudioSource.PlayDelayed(0.2f);
		}
		
		// With no exit transform the flask is destroyed at once, but the spider or callback still
		// gets outTime as the wait.
		if (OutTransform == null) {
			busy = true;
			if (mySpider) {
				mySpider.Finish(outTime);
			}
			else if (CorrectCallback != null) {
				CorrectCallback(outTime);
			}
			Destroy(gameObject);
		}
		else {
			// Stops any reset glide so it cannot pull against the exit movement.
			StopCoroutine("ResetObjPos");
			StartCoroutine(ObjOut());
			if (mySpider) {
				mySpider.Finish(outTime);
			}
			else if (CorrectCallback != null) {
				CorrectCallback(outTime);
			}
		}

		return outTime;
	}
	
	// OVERRIDE: Center of flask to world point
	protected override void MyTouchTest (VirtualTouch.VTouch touch) {
		// Tests touches against the flask's centre on screen rather than the base class position.
		TestPos = Camera.main.WorldToScreenPoint(MyTransform.position);
		base.MyTouchTest(touch);
	}
}
