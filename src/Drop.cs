/*
 * A droplet is pushed along its sprite child's down direction, and that child turns to face its
 * motion each frame. On its first collision the sprite child detaches to splat, any Eye and Wound
 * on the struck object are told, and a sound is chosen before both objects are destroyed.
 */
using UnityEngine;

public class Drop : MonoBehaviour
{
	public float outForce = 250f;
	
	public AudioClip [] dropSounds;
	public AudioClip lastDropSound;
	public float lastSoundVolume = 0.75f;
	
	SpriteAnimsHelper dropAnim;
	Transform dropAnimTransform;
	Rigidbody2D myRB2D;
	
	void Start()
	{
		dropAnim = GetComponentInChildren<SpriteAnimsHelper>();
		
		dropAnimTransform = dropAnim.transform;
		myRB2D = rigidbody2D;
		
		dropAnim.Play("Drop");
		myRB2D.AddForce(dropAnimTransform.up * -outForce);
		
		// Lifetime if nothing is hit.
		Destroy(gameObject,6f);
	}
	
	void Update()
	{
		// The sprite's up axis points opposite the velocity.
		Quaternion rotVal = Quaternion.LookRotation(Vector3.forward,myRB2D.velocity.normalized * -1f);
		dropAnimTransform.rotation = rotVal;
	}
	
	void OnCollisionEnter2D(Collision2D coll)
	{
		// Detached so it outlives the destroyed droplet.
		dropAnimTransform.parent = null;
		dropAnim.Play("Splat");
		
		bool isLast = false;
		Eye test = coll.gameObject.GetComponentInChildren<Eye>();
		if(test)
		{
			// The result of this call chooses lastDropSound and its volume.
			isLast = test.HitMe();
		}
		
		Wound woundTest = coll.gameObject.GetComponentInChildren<Wound>();
		if(woundTest)
		{
			woundTest.HitMe();
		}
		
		if(dropAnimTransform.audio)
		{
			if(isLast)
			{
				dropAnimTransform.audio.clip = lastDropSound;
				dropAnimTransform.audio.volume = lastSoundVolume;
			}
			else if(dropSounds!=null && dropSounds.Length>0)
			{
				dropAnimTransform.audio.clip = dropSounds[Random.Range(0,dropSounds.Length)];
			}
			dropAnimTransform.audio.Play();
		}
		
		// The splat object lives for the longer of its sound, when it has one, and animation.
		float soundLength = 0f;
		if(dropAnimTransform.audio && dropAnimTransform.audio.clip)
		{
			soundLength = dropAnimTransform.audio.clip.length;
		}
		Destroy(dropAnimTransform.gameObject,Mathf.Max(soundLength,dropAnim.GetLengthSeconds()));
		Destroy(gameObject);
	}
}
