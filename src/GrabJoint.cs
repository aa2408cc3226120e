/*
 * Lets the player grab a turtle ragdoll at grabPos and drag its legs. While grabbed, the
 * SpringJoint is attached to the turtle, and HandleFeet sets a target rotation and position for
 * each foot from the touch; LateUpdate then applies them. On release, LegsGoBack blends each foot
 * from where it was let go to a pose between its saved rest position and its animated position,
 * weighted by the turtle's myCurAngDot. Heal_Turtle counts grabs through AddGrabbed and
 * SubGrabbed. Its CorrectCallback forces a release and sets busy, which this class never clears.
 */
using UnityEngine;
using System.Collections;
using VTouch = VirtualTouch.VTouch;

public class GrabJoint : Touchable_Abstract {
	
	public float sizeToPick = 1.25f;
	
	public Transform grabPos;
	public Rigidbody turtle;
	
	Heal_Turtle MyRagdollTurtle;
	
	[System.Serializable]
	public class Foot{
		public Transform EndTransform;
		public Transform RootTransform;
		public Transform FootAnim;
		[HideInInspector]
		public Quaternion targRot;
		[HideInInspector]
		public Vector3 targPos;
		[HideInInspector]
		public Vector3 saveRot;
		[HideInInspector]
		public Vector3 savePos;
		
		[HideInInspector]
		public Vector3 releasedLocPos;
		
		public Foot(){
			EndTransform = null;
			RootTransform = null;
			targRot = Quaternion.identity;
			targPos = Vector3.zero;
			saveRot = Vector3.zero;
			savePos = Vector3.zero;
			releasedLocPos = Vector3.zero;
			FootAnim = null;
		}
	}
	
	public Foot[] MyFeetObjects;
	
	public AudioClip[] PickSounds;
	
	SpringJoint MyJoint;
	
	bool grabbed = false;
	bool busy = false;
	
	AudioSource MyAudio;

	protected override void Start ()
	{
		base.Start();
		MyJoint = GetComponent<SpringJoint>();
		
		// Touch positions are projected onto the depth of grabPos.
		TestDepth = grabPos.position.z;
		
		Vector3 zeroScreenTouchPos = Camera.main.ScreenToWorldPoint(Vector3.zero);
		float dist = Camera.main.WorldToScreenPoint(zeroScreenTouchPos + Vector3.right * sizeToPick).x;
		TestDistSqr = (dist * dist);
		
		MyRagdollTurtle = turtle.GetComponentInChildren<Heal_Turtle>();
		
		MyRagdollTurtle.CorrectCallback += ForceReleaseFoot;
		
		foreach(Foot f in MyFeetObjects)
		{
			// Rest positions of the foot ends, in the root's local space. LateUpdate converts them
			// back to world space every frame.
			f.savePos = f.EndTransform.localPosition;
			
			f.saveRot = f.RootTransform.localEulerAngles;
		}
		
		MyAudio = audio;
	}

	protected override void OnTouchBegin (VirtualTouch.VTouch touch)
	{
		if(busy) return;
		if(grabbed) return;
		
		grabbed = true;
		
		if(MyAudio)
		{
			MyAudio.clip = PickSounds[Random.Range(0, PickSounds.Length)];
			MyAudio.Play();
		}
		
		MyRagdollTurtle.AddGrabbed();
		
		// Snaps to grabPos before the joint connects, so the spring starts from the grab point.
		transform.position = grabPos.position;
		
		MyJoint.connectedBody = turtle;
		
		HandleFeet(touch);
	}

	protected override void OnTouchMove (VirtualTouch.VTouch touch)
	{
		if(busy) return;
		if(grabbed == false) return;
		
		HandleFeet(touch);
	}
	
	protected override void OnTouchHold(VTouch touch)
	{
		if(busy) return;
		if(grabbed == false) return;
		
		HandleFeet(touch);
	}
	
	void HandleFeet(VTouch touch)
	{
		Vector3 touchScreenPos = Camera.main.ScreenToWorldPoint(touch.position);
		touchScreenPos.z = TestDepth;
		
		// Keeps the drag within 2.5 units of grabPos. For example, a touch 4 units to the right is
		// pulled back to 2.5.
		touchScreenPos = grabPos.position + Vector3.ClampMagnitude(touchScreenPos - grabPos.position, 2.5f);
		
		transform.position = touchScreenPos;
		
		foreach(Foot f in MyFeetObjects)
		{
			Vector3 normal = turtle.transform.up * -1f;
			
			// The plane sits 0.3 units along the turtle's up axis from the foot root, with its
			// normal pointing down. Points on its positive side, toward the body, are pushed back
			// up onto the plane, which keeps targets at least that far out.
			Plane plane = new Plane(normal, f.RootTransform.position + normal * -1f * 0.3f);
			
			touchScreenPos.z = f.RootTransform.position.z;
			
			if(plane.GetSide(touchScreenPos) == true)
			{
				Ray ray = new Ray(touchScreenPos, normal * -1f);
				
				float dist;
				
				plane.Raycast(ray, out dist);
				
				touchScreenPos += normal * -1f * dist;
			}
			
			// Crossing the direction to the target with Vector3.back gives a perpendicular in the
			// screen plane. LookRotation uses it as the up axis, so the root's up axis is
			// perpendicular to the line toward the target.
			Vector3 touchScreenForwardPoint = Vector3.Cross((touchScreenPos - f.RootTransform.position).normalized, Vector3.back);
			
			f.targRot = Quaternion.LookRotation(Vector3.back, touchScreenForwardPoint);
			
			f.targPos = touchScreenPos;
		}
	}

	protected override void OnTouchFinish (VirtualTouch.VTouch touch)
	{
		if(busy) return;
		if(grabbed == false) return;
		
		MyRagdollTurtle.SubGrabbed();
		
		ReleaseFoot();
	}
	
	void ReleaseFoot()
	{
		StartCoroutine(LegsGoBack());
		
		grabbed = false;
		MyJoint.connectedBody = null;
	}
	
	void ForceReleaseFoot()
	{
		// busy stays set from here on, so this joint ignores all later touches after the turtle
		// reports correct.
		busy = true;
		ReleaseFoot();
	}
	
	protected override void MyTouchTest(VTouch touch)
	{
		TestPos = Camera.main.WorldToScreenPoint(grabPos.position);
		
		base.MyTouchTest(touch);	
	}
	
	/// <summary>
	/// Starts at 1 so feet use the full goal pose until the first release.
	/// </summary>
	float legsSmoothedT = 1f;
	IEnumerator LegsGoBack()
	{
		float timer = Time.time;
		float t = 0f;
		legsSmoothedT = 0f;
		
		foreach(Foot f in MyFeetObjects)
		{
			// Despite the name, these are world positions; LateUpdate lerps from them.
			f.releasedLocPos = f.EndTransform.position;
		}
		
		while(legsSmoothedT < 1f)
		{		
			t = Time.time - timer;
			legsSmoothedT = (float)Cubic.EaseIn(t, 0d, 1d, 0.25d);
			
			legsSmoothedT = Mathf.Min(1f, legsSmoothedT);
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Runs after animation, so it overrides the animated foot transforms. For example, with
	/// myCurAngDot at 0.5 the goal sits halfway between rest and the animated foot, and right after
	/// release legsSmoothedT is 0, so the foot stays where it was let go.
	/// </summary>
	void LateUpdate ()
	{
		if(!grabbed)
		{
			foreach(Foot f in MyFeetObjects)
			{
				Vector3 goalPos = f.FootAnim.position;
				Vector3 startPos = f.RootTransform.TransformPoint(f.savePos);
				goalPos = Vector3.Lerp(startPos, goalPos, MyRagdollTurtle.myCurAngDot);
				
				goalPos = Vector3.Lerp(f.releasedLocPos, goalPos, legsSmoothedT);
				
				Vector3 forwardPoint = Vector3.Cross((goalPos - f.RootTransform.position).normalized, Vector3.back);
				
				Quaternion lookLocRot = Quaternion.LookRotation(Vector3.back, forwardPoint);
				
				f.RootTransform.rotation = lookLocRot;
				
				f.EndTransform.position = goalPos;
			}
			
			
		}
		
		if(grabbed)
		{
			foreach(Foot f in MyFeetObjects)
			{
				f.RootTransform.rotation = f.targRot;
				f.EndTransform.position = f.targPos;
			}
		}
	}
}
