/*
 * Holds a spot with a pool of power. ModPower drains it; at zero the spot marks itself busy, plays
 * its animation and is destroyed when the clip ends. Awake destroys any spot whose radius would
 * cross the viewport edge.
 */
using UnityEngine;

public class FrogSpot : MonoBehaviour {
	
	public float POWERRR = 5f;
	
	float savedPower;
	
	public float radius = 2f;
	
	Animation MySpotAnim;
	AudioSource MyAudio;
	
	[HideInInspector]
	public bool busy;
	
	void Awake()
	{
		savedPower = POWERRR;

		MySpotAnim = GetComponentInChildren<Animation>();
		MyAudio = GetComponentInChildren<AudioSource>();
		
		// Converts radius into viewport units by offsetting the world point of the screen origin
		// along the camera's right and up axes.
		Vector3 bound = Camera.main.ScreenToWorldPoint(Vector3.zero);
		bound.x += (Camera.main.transform.right * radius).x;
		bound.y += (Camera.main.transform.up * radius).y;
		bound = Camera.main.WorldToViewportPoint(bound);
		
		Vector3 curSpotViewportPos = Camera.main.WorldToViewportPoint(transform.position);
		if(curSpotViewportPos.x + bound.x > 1f || 
			curSpotViewportPos.x - bound.x < 0f || 
			curSpotViewportPos.y + bound.y > 1f || 
			curSpotViewportPos.y - bound.y < 0f)
		{
			Destroy(gameObject);
		}
	}
	
	public void ResetPower()
	{
		POWERRR = savedPower;
	}
	
	public bool ModPower(float mod)
	{
		if(busy) return false;
		
		POWERRR += mod;
		if(POWERRR <= 0)
		{
			busy = true;
			MySpotAnim.Play();
			Destroy(gameObject, MySpotAnim.clip.length);
			return true;
		}
		
		return false;
	}
}
