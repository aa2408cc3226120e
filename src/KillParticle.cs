/*
 * Destroys its object once its particle system's duration has elapsed.
 */
using UnityEngine;

public class KillParticle : MonoBehaviour {
	
	void Start()
	{
		if(particleSystem)
		{
			Destroy(gameObject, particleSystem.duration);
		}
	}
}
