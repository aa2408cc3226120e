using UnityEngine;
using System.Collections;

/// <summary>
/// The waiting room's camera: its ends, and the pans GUI_Controller runs at the game's end and after
/// a reset.
/// </summary>
public class CharacterSelect_Camera : MonoBehaviour
{
	// x: camera x at the left end of the room, y: at the right end.
	public Vector2 WaitingRoomLimits;
	
	public IEnumerator Pan(float fromX, float toX, float time, float delay, bool easeInOut)
	{
		yield return new WaitForSeconds(delay);
		
		Transform myTransform = transform;
		float startTime = Time.time;
		float t = 0;
		while(t < 1)
		{
			float elapsed = Time.time - startTime;
			if(easeInOut)
				t = (float)Cubic.EaseInOut(elapsed, 0, 1, time);
			else
				t = (float)Cubic.EaseOut(elapsed, 0, 1, time);
			t = Mathf.Min(1, t);
			
			Vector3 pos = myTransform.position;
			pos.x = Mathf.Lerp(fromX, toX, t);
			myTransform.position = pos;
			
			yield return null;
		}
	}
}
