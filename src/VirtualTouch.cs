using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns the device touches into virtual touches each frame and hands them to the touchable
/// elements: a new touch is first depth tested by every element, which narrows its test bars,
/// then claimed by the element that still passes; later phases go to the element that holds it.
/// </summary>
public class VirtualTouch : MonoBehaviour
{
	public class VTouch
	{
		//screen pixels, z stays 0
		public Vector3 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		//the finger id of the device touch
		public int touchIndex;
		
		//test bars of a new touch: each element that passes writes its own value back, so
		//farther or lower elements fail after it
		public float testDepth;
		public float testDistSqr;
		public float testHeight;
	}
	
	public delegate void VTouchCallback(VTouch touch);
	
	public static VTouchCallback VTDepthTestCallback;
	public static VTouchCallback VirtualTouchCallback;
	
	//while set, new touches are ignored; touches already held still move and end
	public static bool inputBusy = false;
	//the touches held, one per finger down; set to null to drop them all
	public static List<VTouch> VTouches;
	
	void Update()
	{
		if(VTouches == null)
		{
			VTouches = new List<VTouch>();
		}
		
		Touch[] touches = Input.touches;
		
		for(int i = 0; i < touches.Length; ++i)
		{
			Touch touch = touches[i];
			VTouch vTouch = Find(touch.fingerId);
			
			if(touch.phase == TouchPhase.Began)
			{
				//a finger that begins again is a new touch
				if(vTouch != null)
				{
					Drop(vTouch);
				}
				
				if(inputBusy)
				{
					continue;
				}
				
				vTouch = new VTouch();
				vTouch.touchIndex = touch.fingerId;
				Copy(touch, vTouch);
				vTouch.testDepth = float.MaxValue;
				vTouch.testDistSqr = float.MaxValue;
				vTouch.testHeight = float.MaxValue;
				VTouches.Add(vTouch);
				
				if(VTDepthTestCallback != null)
				{
					VTDepthTestCallback(vTouch);
				}
				if(VirtualTouchCallback != null)
				{
					VirtualTouchCallback(vTouch);
				}
			}
			else if(vTouch != null)
			{
				Copy(touch, vTouch);
				
				if(VirtualTouchCallback != null)
				{
					VirtualTouchCallback(vTouch);
				}
				
				if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					Drop(vTouch);
				}
			}
			//touches not held (begun while busy, or dropped) belong to nobody until they lift
		}
	}
	
	private static VTouch Find(int fingerId)
	{
		if(VTouches != null)
		{
			foreach(VTouch held in VTouches)
			{
				if(held.touchIndex == fingerId)
				{
					return held;
				}
			}
		}
		return null;
	}
	
	private static void Drop(VTouch touch)
	{
		if(VTouches != null)
		{
			VTouches.Remove(touch);
		}
	}
	
	private static void Copy(Touch touch, VTouch vTouch)
	{
		vTouch.position = new Vector3(touch.position.x, touch.position.y, 0);
		vTouch.deltaPosition = touch.deltaPosition;
		vTouch.phase = touch.phase;
	}
}
