/*
 * Plays a random collision clip when the AudioSource is idle and the impact is hard enough.
 */
using UnityEngine;

public class CollisionSoundEvent : MonoBehaviour {

	public AudioClip[] CollisionSounds;
	
	/// <summary>
	/// Compared with squared relative speed, so 100 means a speed of 10.
	/// </summary>
	public float collisionSoundThresholdSQR = 100;
	
	void OnCollisionEnter2D(Collision2D coll)
	{
		if (CollisionSounds != null && CollisionSounds.Length > 0)
		{
			if (audio && !audio.isPlaying)
			{
				if (coll.relativeVelocity.sqrMagnitude > collisionSoundThresholdSQR)
				{
					audio.clip = CollisionSounds[Random.Range(0,CollisionSounds.Length)];
					audio.Play();
				}
			}
		}
	}
}
