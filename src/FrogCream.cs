/*
 * Lets the player drag a cream blob onto FrogSpot objects, and each frame it touches an unfinished
 * spot drains both its own Power and that spot's power by how far the touch moved. Start eases it
 * into InTransform, counts unfinished spots and prepares the particle and sound ranges. The touch
 * callbacks from the base class pull the blob toward the finger and call brushSpots. When Power
 * runs out, the blob shrinks away and asks creamTube for a new one. When the last spot is
 * finished, it shrinks away and raises CorrectCallback. The busy flag, which ObjOut sets, makes
 * every touch callback return early.
 */
using UnityEngine;
using System.Collections;
using VTouch = VirtualTouch.VTouch;

public class FrogCream : Touchable_Abstract {

	public float sizeToPick = 1.5f;
	public float hitSize = 1f;
	public float correctDelay = 0.5f;
	public float inTime = 0.25f;
	public float outTime = 0.25f;
	
	public delegate void Correct(float waitTime);
	public Correct CorrectCallback;

	public delegate void Grab(bool newGrabbed);
	public Grab GrabCallback;
	
	public Transform InTransform;
	public AudioClip InAudioClip;
	public AudioClip PickAudioClip;
	public AudioClip FinishAudioClip;
	public AudioSource BrushAudioSource;
	public AudioSource MainAudioSource;
	public float inAudioDelay;

	[HideInInspector]
	public CreamTube creamTube;
	
	[HideInInspector]
	public bool isPicked;
	
	public float Power = 5000f;
	public float swipeSoundTransformSpeed = 5f;
	
	private bool busy;
	Transform MyTransform;
	FrogSpot[] Spots;
	int amountOfSpots;
	Vector3 prevTouchPos = Vector3.zero;
	
	float targVolume;
	float targPitch;
	public float followSpeed = 10;
	
	ParticleSystem MyPS;
	float MaxPower;
	Vector3 minScale;
	Vector3 beginScale;
	float beginRate;
	float minRate;
	
	float psMinScale;
	float psBeginScale;
	
	protected override void Start()
	{
		MyTransform = transform;
		
		base.Start();
		
		// Turns the world size sizeToPick into a pixel radius for the base touch test. It projects
		// the screen origin into the world, offsets it by sizeToPick along x and projects it back,
		// so the x of the result is the radius in pixels. It is stored squared.
		Vector3 zeroScreenTouchPos = Camera.main.ScreenToWorldPoint(Vector3.zero);
		float dist = Camera.main.WorldToScreenPoint(zeroScreenTouchPos + Vector3.right * sizeToPick).x;
		TestDistSqr = (dist * dist);
		
		if(InTransform != null)
		{
			StartCoroutine("ObjIn");
		}
		
		if(MainAudioSource != null)
		{			
			MainAudioSource.clip = InAudioClip;
			MainAudioSource.PlayDelayed(inAudioDelay);
				
		}
		// The particle size and emission rate shrink linearly from these starting values to 10% of
		// them as Power drains. For example, with Power at 2500 of 5000, brushSpots lerps at t =
		// 0.5, which gives 55% of the starting scale.
		MyPS = GetComponentInChildren<ParticleSystem>();
		beginScale = MyPS.transform.localScale;
		minScale = MyPS.transform.localScale * 0.1f;
		beginRate = MyPS.emissionRate;
		minRate = MyPS.emissionRate * 0.1f;
		
		MaxPower = Power;
			
		// Spot count is fixed here, without spots already finished; amountOfSpots then only goes
		// down as ModPower reports a spot finished.
		Spots = FindObjectsOfType(typeof(FrogSpot)) as FrogSpot[];
		amountOfSpots = 0;
		foreach(FrogSpot fs in Spots)
		{
			if(fs.busy == false)
			{
				amountOfSpots++;
			}
		}
	}
	
	/// <summary>
	/// Eases toward the touch rather than snapping to it: each frame it covers a Time.deltaTime *
	/// followSpeed fraction of the gap, about 1/6 at 60 fps with a followSpeed of 10. Depth is
	/// pinned to TestDepth. brushSpots then works from the new position.
	/// </summary>
	void MoveIt(VTouch touch)
	{
		Vector3 touchScreenPos = Camera.main.ScreenToWorldPoint(touch.position);
		touchScreenPos.z = TestDepth;
		MyTransform.position = Vector3.Lerp(MyTransform.position, touchScreenPos, Time.deltaTime * followSpeed);
		
		brushSpots(touch);
	}
	
	protected override void OnTouchBegin(VTouch touch)
	{
		if(busy) return;
		
		// Grabbing during the entry animation stops it so it doesn't fight the drag. StopCoroutine
		// by name only works because ObjIn was started by its name.
		StopCoroutine("ObjIn");
		
		isPicked = true;
		
		MoveIt(touch);
		
		if(MainAudioSource != null)
		{
			MainAudioSource.clip = PickAudioClip;
			MainAudioSource.Play();
		}
		
		if(GrabCallback != null)
		{
			GrabCallback(true);	
		}
	}
	/// <summary>
	/// Particles play only while the finger is moving; hold and release pause them. The flag keeps
	/// Play and Pause from being called every frame.
	/// </summary>
	bool particleIsPlaying = false;
	protected override void OnTouchMove(VTouch touch)
	{
		if(busy) return;
		
		if(particleIsPlaying == false)
		{
			particleIsPlaying = true;
			MyPS.Play();
		}
		
		MoveIt(touch);
	}
	
	protected override void OnTouchHold(VTouch touch)
	{
		if(busy) return;
		
		if(particleIsPlaying == true)
		{
			particleIsPlaying = false;
			MyPS.Pause();
		}
		
		MoveIt(touch);
	}
	
	protected override void OnTouchFinish(VTouch touch)
	{
		if(busy) return;
		
		isPicked = false;
		
		MoveIt(touch);
		
		if(GrabCallback != null)
		{
			GrabCallback(false);	
		}
		
		if(particleIsPlaying == true)
		{
			particleIsPlaying = false;
			MyPS.Pause();
		}
	}
	
	void brushSpots(VTouch touch)
	{
		Vector3 myPos = MyTransform.position;
		
		// The volume comes from the squared world distance the blob moved since the last call,
		// times 10. For example, a move of 0.2 units gives 0.04 * 10 = 0.4. Anything under 0.1 is
		// muted. The pitch uses a factor of 12 and is clamped to 0.8–1.25.
		float targVol = (prevTouchPos - myPos).sqrMagnitude;
		targVolume = Mathf.Clamp01(targVol * 10f);
		float j = touch.deltaPosition.magnitude;
		
		if(targVolume < 0.1f)
		{
			targVolume = 0f;
		}
		
		targPitch = Mathf.Clamp(targVol * 12f, 0.8f, 1.25f);
		
		if(BrushAudioSource.isPlaying == false)
		{
			BrushAudioSource.Play();
		}
			
		foreach(FrogSpot fs in Spots)
		{
			if(fs != null)
			{
				if(fs.busy == false)
				{
					Vector3 spotPos = fs.transform.position; spotPos.z = myPos.z;
					float sqrDist = (myPos - spotPos).sqrMagnitude;
					// The hit test compares against r² + hitSize², not (r + hitSize)². With a
					// radius of 2 and a hitSize of 1, the threshold is 5, so contact reaches about
					// 2.24 units.
					if(fs.POWERRR > 0 && sqrDist < (fs.radius * fs.radius) + (hitSize * hitSize))
					{
						Power -= j;
						
						MyPS.transform.localScale = Vector3.Lerp(beginScale, minScale, 1f - Power / MaxPower);
						MyPS.emissionRate = Mathf.Lerp(beginRate, minRate, 1f - Power / MaxPower);
						
						// The blob ran dry. The break skips this spot's ModPower and every
						// remaining spot for this call.
						if(Power <= 0)
						{
							if(GrabCallback != null)
							{
								GrabCallback(false);
							}
							
							StartCoroutine("ObjOut");
							
							if(creamTube)
							{
								creamTube.ComeOnIn();
							}
							
							break;
						}
						
						// ModPower returns true only on the call that finishes a spot, so each
						// spot lowers amountOfSpots exactly once.
						if(fs.ModPower(-j))
						{
							amountOfSpots--;
							if(amountOfSpots <= 0)
							{
								StartCoroutine(ObjOut());
								targVolume = 0f;
								targPitch = 0.8f;
								if(CorrectCallback != null)
								{
									CorrectCallback(correctDelay + 0.5f);
								}
								break;
							}
						}
					}
				}
			}
		}
		
		// Stores the blob's position, not the touch, as the baseline for the next volume
		// measurement.
		prevTouchPos = myPos;
	}
	
	void Update()
	{
		// Pitch and volume approach their targets at swipeSoundTransformSpeed per second without
		// overshooting. At 5 per second, a volume change from 0 to 1 takes 0.2 s.
		if(targPitch < BrushAudioSource.pitch)
		{
			BrushAudioSource.pitch = Mathf.Max(targPitch, BrushAudioSource.pitch - swipeSoundTransformSpeed * Time.deltaTime);
		}else
		{
			BrushAudioSource.pitch = Mathf.Min(targPitch, BrushAudioSource.pitch + swipeSoundTransformSpeed * Time.deltaTime);
		}
		
		if(targVolume < BrushAudioSource.volume)
		{
			BrushAudioSource.volume = Mathf.Max(targVolume, BrushAudioSource.volume - swipeSoundTransformSpeed * Time.deltaTime);
		}else
		{
			BrushAudioSource.volume = Mathf.Min(targVolume, BrushAudioSource.volume + swipeSoundTransformSpeed * Time.deltaTime);
		}
	}
	
	IEnumerator ObjIn()
	{
		Vector3 startPos = MyTransform.position;
		Vector3 startScale = Vector3.one * 0.1f;
		float timerStart = Time.time;
		float timer = 0f;
		float t = 0;
		while(t < 1f)
		{
			timer = Time.time - timerStart;
			t = (float)Cubic.EaseOut(timer, 0d, 1d, inTime);
			// Capping t at 1 lands the last frame exactly on InTransform and ends the loop.
			t = Mathf.Min(1f, t);
			MyTransform.position = Vector3.Lerp(startPos, InTransform.position, t);
			MyTransform.localScale = Vector3.Lerp(startScale, InTransform.localScale, t);
				
			yield return null;
		}
		
		// TestDepth is taken from the final resting depth, so MoveIt keeps the blob in that plane.
		TestDepth = MyTransform.position.z;
		
		yield return new WaitForSeconds(0.3f);
		
		MyPS.Pause();
		busy = false;
	}
	
	IEnumerator ObjOut()
	{
		// Setting busy first blocks all touch handling while the blob shrinks and until it is
		// destroyed.
		busy = true;
		Vector3 startScale = MyTransform.localScale;
		float timerStart = Time.time;
		float timer = 0f;
		float t = 0;
		while(t < 1f)
		{
			timer = Time.time - timerStart;
			t = (float)Cubic.EaseIn(timer, 0d, 1d, outTime);
			t = Mathf.Min(1f, t);
			MyTransform.localScale = Vector3.Lerp(startScale, Vector3.one * 0.1f, t);
			yield return null;
		}
		
		Destroy(gameObject);
	}
	
	protected override void MyTouchTest(VTouch touch)
	{
		// Refreshes the test position every time, so the pick radius follows the moving blob.
		TestPos = Camera.main.WorldToScreenPoint(MyTransform.position);
		
		base.MyTouchTest(touch);	
	}
}
