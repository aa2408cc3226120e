/*
 * A draggable bug on a camera-facing play plane that jumps and runs to random screen positions
 * until the player drops it into the jar. Start turns sizeToHit into a pixel size that both scales
 * the touch test and keeps targets inside the screen margins. While the bug is held, it is
 * parented to a holder transform that follows the finger and tilts with sideways motion. On
 * release the bug either flies into the jar, using the screen box and entrance that Burken
 * publishes, or is thrown along the drag. JumpToNewPos and RunToNewPos start each other by name,
 * so stopping them by name on a touch ends the loop.
 */
using UnityEngine;
using System.Collections;

public class Bug : Touchable_Abstract
{
	#region public vars
	
	/// <summary>
	/// Distance in world units that Start converts into the pixel radius onScreenSize, used for hit
	/// testing and screen margins.
	/// </summary>
	public float sizeToHit = 2;
	public AudioClip[] JumpSounds;
	public AudioClip[] JarSounds;
	public AudioClip[] CatchSounds;
	
	#endregion
	
	#region private vars
	
	/// <summary>
	/// Normal is a random jump with a wind-up and a sound, Finger is the throw after a release
	/// outside the jar, and Foot is the first jump from Start, with no push toward the camera.
	/// </summary>
	private enum JumpStyle {
		Normal,
		Finger,
		Foot,
	}
	
	private Transform MyTransform;
	private Plane GamePlane;
	private int onScreenSize;
	private Transform CamTransform;

	/// <summary>
	/// Set once the flight into the jar starts; MyTouchTest then ignores touches so the bug cannot
	/// be grabbed again.
	/// </summary>
	private bool BugDone = false;
	
	private SpriteAnimsHelper MyAnim;
	
	private Transform[] allObjs;
	
	private Vector3 startScale;
	/// <summary>
	/// Holder position after the last MoveIt; it is used for the tilt delta and, in a Finger jump,
	/// for the throw direction.
	/// </summary>
	private Vector3 prevPos = Vector3.zero;
	private Vector3 saveTouchPos = Vector3.zero;
	
	private AudioSource MyAudio;
	
	/// <summary>
	/// Camera-facing rotation taken in Start; every jump and the jar flight slerp back to it from
	/// the drag tilt.
	/// </summary>
	private Quaternion saveQRot;
	/// <summary>
	/// Created on the first touch and reused; the bug hangs from it while held, and it is destroyed
	/// with the bug.
	/// </summary>
	private Transform holder;
	
	private JumpStyle curJumpStyle;
	#endregion
	
	#region methods

	protected override void Start ()
	{
		base.Start();
		MyTransform = transform;
		startScale = MyTransform.localScale;
		
		GamePlane = new Plane(Vector3.back, Vector3.zero);
		CamTransform = Camera.main.transform;
		
		Vector3 testPos = Camera.main.ScreenToWorldPoint(Vector3.zero);
		// The screen origin is projected into the world, shifted right by sizeToHit and projected
		// back, which gives that distance in pixels; if 2 units span 80 px, onScreenSize is 80 and
		// TestDistSqr is (80*1.25)^2 = 10000.
		onScreenSize = (int)Camera.main.WorldToScreenPoint(testPos+Vector3.right * sizeToHit).x;
		float testSize = onScreenSize * 1.25f;
		TestDistSqr = testSize * testSize;
		TouchDepthTest = HeightTest;
		
		// The result includes the bug's own transform, so the layer loops below change the whole
		// hierarchy.
		allObjs = GetComponentsInChildren<Transform>();
		
		MyAnim = GetComponentInChildren<SpriteAnimsHelper>();
		
		MyTransform.rotation = CamTransform.rotation;
		saveQRot = MyTransform.rotation;
		
		MyAudio = audio;
		if (MyAudio == null)
		{
			Debug.LogError("No audio for bug");
		}
		// The first jump uses Foot: a random target, no wind-up, no sound and no depth push.
		curJumpStyle = JumpStyle.Foot;
		StartCoroutine("JumpToNewPos");
	}
	
	/// <summary>
	/// When finalMove is true, prevPos is not updated and stays one frame behind the holder, so
	/// JumpToNewPos can read the last frame's motion as the throw direction.
	/// </summary>
	private void MoveIt(VirtualTouch.VTouch touch, bool finalMove = false)
	{
		if (holder == null)
		{
			GameObject go = new GameObject("bugholder");
			holder = go.transform;
		}
		holder.rotation = saveQRot;
		// On the first call of a grab the holder is placed on the finger and the bug 1.5 units
		// below it along camera up, so it hangs from the touch; later calls only move the holder.
		if (MyTransform.parent == null)
		{
			
			Vector3 newPos = Camera.main.ScreenToWorldPoint(touch.position);
			newPos += CamTransform.forward * 6.5f;
			
			holder.position = newPos;
			
			newPos -= CamTransform.up * 1.5f;
			
			MyTransform.position = newPos;
			MyTransform.parent = holder;
		}
		else
		{
			
			Vector3 newPos = Camera.main.ScreenToWorldPoint(touch.position);
			newPos += CamTransform.forward * 6.5f;
			
			// A factor of deltaTime*25 makes the holder trail the finger; at 60 fps each frame
			// closes about 42% of the gap.
			holder.position = Vector3.Lerp(holder.position, newPos, Time.deltaTime * 25);
		}
		
		
		
		// The holder's rotation is reset to saveQRot at the top of each call, so the tilt reflects
		// only this frame's sideways motion; moving 0.05 units left tilts it 5 degrees.
		float moveDelta = prevPos.x - holder.position.x;
		
		holder.Rotate(Vector3.forward * moveDelta * 100, Space.World);
		
		if (finalMove)
		{
			return;
		}
		
		prevPos = holder.position;
	}
	
	protected override void OnTouchBegin (VirtualTouch.VTouch touch)
	{
		// Seeds prevPos so the first tilt delta is measured from the bug's resting position.
		prevPos = MyTransform.position;
		
		MoveIt(touch);
		
		for (int i = 0; i < allObjs.Length; i++)
		{
			// Every part moves to PickedObjects while held; a release outside the jar puts them
			// back on layer 0.
			allObjs[i].gameObject.layer = LayerMask.NameToLayer("PickedObjects");
		}
		
		// Both movement coroutines must stop or they would keep overwriting the position while it
		// is held, and a jump's idle timer would replace the struggle.
		StopCoroutine("JumpToNewPos");
		StopCoroutine("RunToNewPos");
		StopCoroutine("GoIdle");
		
		MyAnim.Play("Struggle");
		
		// Enlarged by a quarter while held; the next jump or the jar flight scales it back from
		// this size.
		MyTransform.localScale = startScale * 1.25f;
		
		// The int Random.Range excludes its upper bound, so each index is valid as long as the
		// array holds at least one clip.
		MyAudio.clip = CatchSounds[Random.Range(0,CatchSounds.Length)];
		MyAudio.volume = 1;
		MyAudio.Play();
		
	}
	
	protected override void OnTouchMove (VirtualTouch.VTouch touch)
	{
		MoveIt(touch);
	}
	
	protected override void OnTouchHold (VirtualTouch.VTouch touch)
	{
		MoveIt(touch);
	}
	
	protected override void OnTouchFinish (VirtualTouch.VTouch touch)
	{
		MoveIt(touch, true);
		
		// Unparenting keeps the bug's world pose once the holder stops following the finger.
		MyTransform.parent = null;
		
		// BurkOnScreenSize acts as a half-extent on each side of BurkOnScreenPos, forming the
		// jar's screen box.
		if (touch.position.x > Burken.BurkOnScreenPos.x-Burken.BurkOnScreenSize.x
			&& touch.position.x < Burken.BurkOnScreenPos.x + Burken.BurkOnScreenSize.x
			&& touch.position.y > Burken.BurkOnScreenPos.y-Burken.BurkOnScreenSize.y
			&& touch.position.y < Burken.BurkOnScreenPos.y + Burken.BurkOnScreenSize.y)
		{
			StartCoroutine("PutBugInJar");
		}
		else
		{
			for (int i = 0; i < allObjs.Length; i++)
			{
				allObjs[i].gameObject.layer = 0;
			}
			
			// Finger jumps fling the bug along the last drag motion, at half duration and with a
			// lower arc.
			curJumpStyle = JumpStyle.Finger;
			StartCoroutine("JumpToNewPos");
		}
	}
	
	private IEnumerator PutBugInJar()
	{
		// Set first so no touch can grab the bug during the flight.
		BugDone = true;
		
		
		for (int i = 0; i < allObjs.Length; i++)
		{
			allObjs[i].gameObject.layer = LayerMask.NameToLayer("GUIObjects");
		}
		
		MyAudio.clip = JarSounds[Random.Range(0,JarSounds.Length)];
		MyAudio.volume = 0.4f;
		MyAudio.Play();
		
		// Absolute time at which the jar sound ends; after the flight it becomes the time still
		// left.
		float waitTime = Time.time + MyAudio.clip.length;
		
		Vector3 prePos = MyTransform.position;
		// BurkEntrance is a screen point; a z of 7.5 places the target 7.5 units in front of the
		// camera.
		Vector3 postPos = Camera.main.ScreenToWorldPoint(new Vector3(Burken.BurkEntrance.x, Burken.BurkEntrance.y,7.5f));
		
		float movePerc = 0;
		
		Vector3 startLocalScale = MyTransform.localScale;
		Quaternion prerot = MyTransform.rotation;
		while (movePerc < 1)
		{
		
			// Progress advances 2.5 per second, so the flight always takes 0.4 s whatever the
			// distance.
			movePerc = Mathf.Clamp01(movePerc+Time.deltaTime * 2.5f);		
			
			// Control points lifted 2 units along camera up make the path arc upward between the
			// release point and the entrance.
			Vector3 midPos = Bezier.Bezier3D(prePos,
			                                 prePos+CamTransform.up * 2,
			                                 postPos+CamTransform.up*2,
			                                 postPos,
			                                 movePerc);
			
			MyTransform.position = midPos;
			MyTransform.localScale = Bezier.Bezier3D(startLocalScale,
			                                         startLocalScale * 1.5f,
			                                         startScale * 0.5f,
			                                         startScale * 1f,
			                                         movePerc);
			MyTransform.rotation = Quaternion.Slerp(prerot, saveQRot, movePerc);
			
			yield return null;
		}
		
		// Becomes the seconds of jar sound still left; a 1 s clip after the 0.4 s flight leaves
		// 0.6 s to wait.
		waitTime -= Time.time;
		Burken.BurkAnim.PlayQueued("hundBucketShake");
		
		if (waitTime > 0)
		{
			yield return new WaitForSeconds(waitTime);
		}
		
		Heal_Dog.BugDone();
		
		Destroy(holder.gameObject);
		Destroy(gameObject);
	}

	protected override void MyTouchTest(VirtualTouch.VTouch touch)
	{
		if (!BugDone)
		{
			// The hit point sits half a unit above the bug's origin along camera up.
			TestPos = Camera.main.WorldToScreenPoint(MyTransform.position + CamTransform.up * 0.5f);
			base.MyTouchTest(touch);
		}
	}

	/// <summary>
	/// Each jump starts this with the animation length, so Idle replaces Jump when the clip ends.
	/// </summary>
	private IEnumerator GoIdle(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		MyAnim.Play("Idle");
	}

	private IEnumerator RunToNewPos ()
	{
		MyAnim.Play("Walk");
		
		
		Vector3 camFwd = CamTransform.forward;
		Vector3 startPos = MyTransform.position;
		
		// Targets stay onScreenSize from the left, right and bottom and four times that from the
		// top; with 80 px on 1024x768, x falls in 80..943 and y in 80..447.
		int newX = Random.Range(onScreenSize, Screen.width - onScreenSize);
		int newY = Random.Range(onScreenSize, Screen.height - onScreenSize*4);
		
		Vector3 screenPosToGo = Camera.main.ScreenToWorldPoint(new Vector3(newX, newY, 0));
		
		Ray endPointRay = new Ray(screenPosToGo, camFwd);
		
		float distToEndPlane;
		// GamePlane is z = 0, so casting along camera forward from the projected screen point
		// moves the target onto the play plane.
		GamePlane.Raycast(endPointRay, out distToEndPlane);
		
		screenPosToGo += camFwd * distToEndPlane;
		
		float distToGo = (startPos - screenPosToGo).magnitude;
		
		// The run lasts 0.4 s per unit of distance, clamped to 0.5–3.5 s; 5 units gives 2 s.
		float moveSpeed = Mathf.Clamp(distToGo * 0.4f, 0.5f,  3.5f);
		
		float saveSTime = Time.time;
		float elapsedTime = 0;
		float movementPerc = 0;
		
		// The loop ends once eased progress reaches 0.9, so the bug stops just short of the target
		// and skips the slow tail.
		while (movementPerc < 0.9f)
		{
			elapsedTime = Time.time - saveSTime;
			movementPerc = (float)Cubic.EaseOut(elapsedTime, 0, 1, moveSpeed);
			movementPerc = Mathf.Min(1, movementPerc);
			
			Vector3 newPos = Vector3.Lerp(startPos, screenPosToGo, movementPerc);
			
			MyTransform.position = newPos;
			
			yield return null;
		}
		
		MyAnim.Play("Idle");
		
		// The int overload gives a whole-second pause from 0 to 3.
		yield return new WaitForSeconds(Random.Range(0, 4));
		
		// About 70% of pauses lead to a Normal jump; the rest lead to another run.
		if (Random.value > 0.3f)
		{
			
			curJumpStyle = JumpStyle.Normal;
			StartCoroutine("JumpToNewPos");
		}
		else
		{
			StartCoroutine("RunToNewPos");
		}
	}

	private IEnumerator JumpToNewPos ()
	{
		MyAnim.Play ("Jump");
		
		float animLength = MyAnim.GetLengthSeconds();
		StartCoroutine("GoIdle", animLength);
		
		if (curJumpStyle == JumpStyle.Normal)
		{
			// Normal jumps wait 20% of the animation as a wind-up before moving.
			yield return new WaitForSeconds(animLength*0.2f);
		}
		
		Vector3 camFwd = CamTransform.forward;
		Vector3 startPos = MyTransform.position;
		
		Vector3 endScreen = Vector3.zero;
		
		int newX;
		int newY;
		
		if (curJumpStyle == JumpStyle.Finger)
		{
			// The throw target is the bug's position plus ten times the holder's last-frame
			// motion, clamped to the same margins as random targets.
			endScreen = MyTransform.position + (holder.position - prevPos) * 10;
			endScreen = Camera.main.WorldToScreenPoint(endScreen);
			newX = (int)Mathf.Clamp(endScreen.x, onScreenSize, Screen.width-onScreenSize);
			newY = (int)Mathf.Clamp(endScreen.y, onScreenSize, Screen.height - onScreenSize*4);
		}
		else
		{
			newX = Random.Range(onScreenSize, Screen.width - onScreenSize);
			newY = Random.Range(onScreenSize, Screen.height - onScreenSize*4);
		}
		
		Vector3 screenPosToJump = Camera.main.ScreenToWorldPoint(new Vector3(newX, newY, 0));
		
		Ray endPointRay = new Ray(screenPosToJump, camFwd);
		
		float distToEndPlane;
		GamePlane.Raycast(endPointRay, out distToEndPlane);
		
		screenPosToJump += camFwd * distToEndPlane;
		
		float distToJump = (startPos - screenPosToJump).magnitude;
		
		// The jump lasts 0.275 s per unit, clamped to 0.3–0.8 s and halved for a throw; 2 units
		// gives 0.55 s, or 0.275 s when thrown.
		float jumpSpeed = Mathf.Clamp(distToJump * 0.275f, 0.3f, 0.8f);
		if (curJumpStyle == JumpStyle.Finger)
			jumpSpeed *= 0.5f;
		
		float saveSTime = Time.time;
		float elapsedTime = 0;
		float movementPerc = 0;
		
		Vector3 midScale = MyTransform.localScale;
		Quaternion midRot = MyTransform.rotation;
		float upHeight = 0.4f;
		if (curJumpStyle == JumpStyle.Finger)
		{
			upHeight = 0.1f;
		}
		if (curJumpStyle == JumpStyle.Normal)
		{
			MyAudio.clip = JumpSounds[Random.Range(0,JumpSounds.Length)];
			MyAudio.volume = 1;
			MyAudio.Play();
		}
		// Both control points are pulled 2 units toward the camera, so the jump bulges out of the
		// play plane; Foot jumps stay flat in depth.
		Vector3 finalUpPush = CamTransform.forward * -2;
		if (curJumpStyle == JumpStyle.Foot)
		{
			finalUpPush = Vector3.zero;
		}
		while (movementPerc < 1f)
		{
			elapsedTime = Time.time - saveSTime;
			movementPerc = (float)Linear.EaseNone(elapsedTime, 0, 1, jumpSpeed);
			movementPerc = Mathf.Min(1, movementPerc);
			
			// The arc height is at least 1 unit: a 5-unit Normal jump rises 2, while a 5-unit
			// throw gets 0.5, raised to 1.
			float height = Mathf.Max(1, distToJump*upHeight);
			
			Vector3 newPos = Bezier.Bezier3D(startPos, 
			                                 startPos+CamTransform.up*height+finalUpPush,
			                                 screenPosToJump+CamTransform.up*height+finalUpPush,
			                                 screenPosToJump,
			                                 movementPerc);
			MyTransform.localScale = Bezier.Bezier3D(midScale,
			                                         midScale * 1.5f,
			                                         startScale*1.5f,
			                                         startScale,
			                                         movementPerc);
			
			MyTransform.rotation = Quaternion.Slerp(midRot, saveQRot, movementPerc);
			
			MyTransform.position = newPos;
			
			yield return null;
		}
		
		// The float overload gives a pause of 0.5 to 4 seconds before the next run.
		yield return new WaitForSeconds(Random.Range(0.5f,4));
		StartCoroutine("RunToNewPos");
	}
	#endregion
}
