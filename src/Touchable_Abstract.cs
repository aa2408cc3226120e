using UnityEngine;

//generic touchable UI element
public abstract class Touchable_Abstract : MonoBehaviour
{
	//each element caches the indexes of the touches it owns
	protected int AllowedTouches = 1;
	/// <summary>
	/// Holds the touch index this element owns in each slot, or -1 when the slot is free.
	/// </summary>
	protected int[] MyTouchIndexes;
	
	//test types:
	
	//the very first component of a test: is it in range at all?
	protected float TestDepth;
	protected Vector2 TestPos;
	protected float TestDistSqr; //test proximity: is it closer than the final candidate (based on distsq)?
	protected Vector2 TestSize;	//bounds test
	protected Collider2D TestCollider;	//overlap test
	
	protected TouchTestDelegate TouchPosTest;
	protected TouchTestDelegate TouchDepthTest;
	
	//depth test and touch location test are determined at initialization and are used in all instances
	protected virtual void Start ()
	{
		//setup touch caches
		if(AllowedTouches > 0)
		{
			MyTouchIndexes = new int[AllowedTouches];
			for(int i = 0; i < AllowedTouches; ++i)
			{
				MyTouchIndexes[i] = -1;
			}
		}
		
		TestDepth = transform.position.z;
		
		if(Camera.main != null)
		{
			TestPos = Camera.main.WorldToScreenPoint(transform.position);
		}
		
		TouchDepthTest = DepthTest;
		TouchPosTest = ProxyTest;
	}
	
	protected virtual void OnEnable ()
	{
		VirtualTouch.VTDepthTestCallback += MyTouchTest;
		VirtualTouch.VirtualTouchCallback += MyTouchFunction;
	}
	
	//strips out the runtime object from the VirtualTouch callback singleton
	//runtimes objects do not serialize into scene files, for good reason
	protected virtual void OnDisable ()
	{
		VirtualTouch.VTDepthTestCallback -= MyTouchTest;
		VirtualTouch.VirtualTouchCallback -= MyTouchFunction;
	}
	
	//concrete override this for particular event responses
	protected virtual void OnTouchBegin(VirtualTouch.VTouch touch){}
	protected virtual void OnTouchMove(VirtualTouch.VTouch touch){}
	protected virtual void OnTouchHold(VirtualTouch.VTouch touch){}
	protected virtual void OnTouchFinish(VirtualTouch.VTouch touch){}
	
	//tests	

	//tests a priority on depth, and lets touch yield, allows whatever closer object handle it next
	protected virtual bool DepthTest(VirtualTouch.VTouch touch)
	{
		if(touch != null)
		{
			// Claims the touch when this element is at least as near as the depth held so far,
			// then writes its depth back so farther elements fail. The 0.01 tolerance lets
			// elements at about the same depth all pass.
			if(touch.testDepth >= TestDepth || ApproxEqual(touch.testDepth, TestDepth))
			{
				touch.testDepth = TestDepth;
				return true;
			}
		}
		return false;
	}
	//test if touch location is within an onscreen rect (virtualtouch space) at the test position
	protected virtual bool BoxTest(VirtualTouch.VTouch touch)
	{
		if(touch != null)
		{
			//horizontal bounds
			if(touch.position.x > TestPos.x - TestSize.x && touch.position.x < TestPos.x + TestSize.x)
			{
				//vertical bounds
				if(touch.position.y > TestPos.y - TestSize.y && touch.position.y < TestPos.y + TestSize.y)
				{
					return true;
				}
			}
		}
		return false;
	}
	//test if the touch location is closer than a distSq stored in the touch event
	//does not reject the very closest object based on priority / accumulates closest candidate and distance
	protected virtual bool ProxyTest(VirtualTouch.VTouch touch)
	{
		if(touch != null)
		{
			Vector2 touchPos = touch.position;
			float touchDistSqr = (TestPos - touchPos).sqrMagnitude;
			
			// The && binds before ||, so a distance within 0.01 of the current best passes even
			// beyond this element's own radius.
			if(touch.testDistSqr >= touchDistSqr && touchDistSqr <= TestDistSqr || ApproxEqual(touch.testDistSqr, touchDistSqr))
			{
				touch.testDistSqr = touchDistSqr;
				return true;
			}
		}
		return false;
	}
	//test if a 2d collider w/o body, (thus capable of a static "overlap?" test), is in the virtualtouch position
	protected virtual bool Collider2DTest(VirtualTouch.VTouch touch)
	{
		if(touch != null)
		{
			// Uses Camera.main, not the GUI camera; the touch z is taken as the distance from the
			// camera.
			Vector3 worldPos = Camera.main.ScreenToWorldPoint(touch.position);
			if(TestCollider)
			{
				return TestCollider.OverlapPoint(worldPos);
			}
		}
		
		return false;
	}
	//test based on proximity to the center of the screen vertically, with respect to the existing test objects
	protected virtual bool HeightTest(VirtualTouch.VTouch touch)
	{
		if(touch != null)
		{
			// The lowest element on screen so far wins; its y is written back as the new bar.
			if(touch.testHeight >= TestPos.y)
			{
				touch.testHeight = TestPos.y;
				return true;
			}
		}
		return false;
	}
	
	protected delegate bool TouchTestDelegate (VirtualTouch.VTouch touch);
	
	//virtual touch callback
	protected virtual void MyTouchTest(VirtualTouch.VTouch touch)
	{
		if(MyTouchIndexes == null)
		{
			return;
		}
		
		//only filter new touches
		for(int i = 0; i < AllowedTouches; i++)
		{
			// Runs once per free slot, so with several free slots the same touch is tested more
			// than once.
			if(MyTouchIndexes[i] == -1 && touch != null && touch.phase == TouchPhase.Began)
			{
				bool alwaysActive = true;
				
				if(TouchPosTest != null && !TouchPosTest(touch))
				{
					alwaysActive = false;
				}
				
				if(alwaysActive && TouchDepthTest != null)
				{
					TouchDepthTest(touch);
				}
			}
		}
	}
	
	//virtual touch callback
	protected virtual void MyTouchFunction (VirtualTouch.VTouch touch)
	{
		if(MyTouchIndexes == null)
		{
			return;
		}
		
		//only filter new touches
		for(int i = 0; i < AllowedTouches; i++)
		{
			if(MyTouchIndexes[i] == -1 && touch != null && touch.phase == TouchPhase.Began)
			{
				//only pass positional/touchability tests
				bool doPass = true;
				
				bool checkDepthTest = true;
				
				if(TouchPosTest != null && !TouchPosTest(touch))
				{
					checkDepthTest = false;
					doPass = false;
				}
				
				//check depth after positional test
				if(checkDepthTest && TouchDepthTest != null && !TouchDepthTest(touch))
				{
					doPass = false;
				}
				
				if(doPass)
				{
					// Claims the touch by its index; later phases of that touch then reach this
					// element directly, without testing again.
					MyTouchIndexes[i] = touch.touchIndex;
				}
			}
			
			if(touch != null && MyTouchIndexes[i] == touch.touchIndex)
			{
				if(touch.phase == TouchPhase.Began)
				{
					OnTouchBegin(touch);
				}
				else if(touch.phase == TouchPhase.Moved)
				{
					OnTouchMove(touch);
				}
				else if(touch.phase == TouchPhase.Stationary)
				{
					OnTouchHold(touch);
				}
				else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					OnTouchFinish(touch);
					// Frees the slot after the finish handler runs, so the next new touch can be
					// claimed.
					MyTouchIndexes[i] = -1;
				}
			}
		}
	}
	
	private bool ApproxEqual(float f1, float f2, float threshold = 0.01F)
	{
		return Mathf.Abs(f1 - f2) < threshold;
	}
}
