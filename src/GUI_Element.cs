using UnityEngine;

/// <summary>
/// Places an element on screen by alignment plus an offset, scaled to the shorter screen side, and
/// sets up the hit test from its collider.
/// </summary>
public abstract class GUI_Element : Touchable_Abstract
{
	//GUI elements are instanced on-screen by a "offset from a normalized position" scheme
	public float inWorldGraphicRadius = 0.5F;
	public bool useAbsoluteWorldPosition = false;
	
	public Vector3 Offset;
	public ScreenVerticalAlignment VerticalAlignment;
	public ScreenHorizontalAlignment HorizontalAlignment;
	public bool useInWorldGraphicRadiusOverride = false;
	
	// the likelihood of touch-within-range is gauged by where they are on-screen
	protected float onScreenRadiusSqr;
	protected Vector3 onScreenSize;
	protected Vector3 onScreenPos;
	protected Vector3 inWorldOffset;
	
	protected float RefScale;
	private float RefScreenSize = 720.0f;
	
	protected Transform MyTransform;
	protected Camera GUIcam;
	protected bool rectCollider = false;
	
	private float screenSizeMultiplier;
	
	protected override void Start()
	{
		//beginning button-object setup is separate from inherited button-type object
		base.Start();
		
		// Screen.dpi reads 0 when the platform cannot report it, so 160 is used instead.
		float dpi = Screen.dpi != 0 ? Screen.dpi : 160f;
		screenSizeMultiplier = dpi / Screen.height;
		
		MyTransform = transform;
		
		float soRef = Screen.width;
		if(Screen.height < Screen.width)
		{
			soRef = Screen.height;
		}
		
		//scale the offset relative to the reference screen size
		RefScale = soRef / RefScreenSize;
		
		Vector3 scaledOffset = Offset;
		scaledOffset *= RefScale;
		scaledOffset.z = Offset.z;
		Offset = scaledOffset;
		
		//cached useful references
		GUIcam = GUI_Controller.GUICamera;
		
		// Needs GUIcam and the scaled Offset set above.
		SetInitialScreenSizeAndPosition();
		
		if(!useAbsoluteWorldPosition)
		{
			//need to translate on-screen offset into in-world offset
			Vector3 scaledScreenZeroToOnScreenZero = onScreenPos - GUIcam.WorldToScreenPoint(MyTransform.position + inWorldOffset);
			// Converts the screen position back to the world at depth Offset.z, adjusted for the
			// collider centre offset, and moves the object there.
			Vector3 worldOffsetFromScaledScreenZero = GUIcam.ScreenToWorldPoint(scaledScreenZeroToOnScreenZero + new Vector3(0,0,Offset.z));
			
			MyTransform.position = worldOffsetFromScaledScreenZero;
		}
		
		TestPos = onScreenPos;
		//testing methods...
		if(rectCollider)
		{
			TouchPosTest = BoxTest;
			TestSize = onScreenSize;
		}
		else
		{
			TestDistSqr = onScreenRadiusSqr;
		}
		
		// Read after the move above, so depth tests use the placed position.
		TestDepth = MyTransform.position.z;
	}
	
	private void SetInitialScreenSizeAndPosition()
	{
		onScreenPos = GUIcam.WorldToScreenPoint(MyTransform.position);
		
		Vector3 cPostmp = MyTransform.position;
		// Parks the object at the screen origin so the size projections below come out as pixel
		// extents measured from zero.
		MyTransform.position = GUIcam.ScreenToWorldPoint(Vector3.zero);
		
		//support for building onscreen size
		SphereCollider mySize = GetComponent<SphereCollider>();
		BoxCollider myBox = GetComponent<BoxCollider>();
		if(mySize != null)
		{
			//find a scale component that can be used for both knob and joypad scaling as well as distance from actual center
			float scale = Mathf.Max(new float[]{MyTransform.localScale.x, MyTransform.localScale.y, MyTransform.localScale.z});
			onScreenSize = GUIcam.WorldToScreenPoint(MyTransform.position + (Vector3.one * mySize.radius * scale));
			inWorldGraphicRadius = GUIcam.WorldToScreenPoint(MyTransform.position + (Vector3.one * inWorldGraphicRadius)).x;
			
			float widthThreshold = onScreenSize.x;
			onScreenRadiusSqr = widthThreshold * widthThreshold;
			// Pads the squared hit radius by dpi/height, e.g. 160/1280 gives 1.125 times the
			// radius squared.
			onScreenRadiusSqr *= (1.0F + screenSizeMultiplier);
			
			inWorldOffset = mySize.center * scale;
		}
		else if(myBox != null)
		{
			Vector3 mySizeCenter = Vector3.Scale(myBox.center, MyTransform.localScale);
			Vector3 mySizeScale = Vector3.Scale(myBox.size, MyTransform.localScale);
			onScreenSize = GUIcam.WorldToScreenPoint(MyTransform.position + (mySizeScale * 0.5F));
			inWorldOffset = mySizeCenter;
			
			rectCollider = true;
		}
		else
		{
			var render = GetComponentInChildren<Renderer>();
			if(render)
			{
				//world AABBs are initialized early, so the renderer bounds give an onscreen size
				onScreenSize = GUIcam.WorldToScreenPoint(render.bounds.max);
			}
		}
		
		if(!useAbsoluteWorldPosition)
		{
			//move onscreen pos into whatever alignment position it can be
			//bottom = 0,0
			if(VerticalAlignment == ScreenVerticalAlignment.Bottom)
			{
				if(useInWorldGraphicRadiusOverride)
				{
					// Bottom alignment keeps the whole graphic on screen: its half-size plus the
					// offset up from the bottom edge.
					onScreenPos = new Vector3(0, Offset.y + inWorldGraphicRadius, 0);
				}
				else
				{
					onScreenPos = new Vector3(0, Offset.y + onScreenSize.y, 0);
				}
			}
			else if(VerticalAlignment == ScreenVerticalAlignment.Top)
			{
				if(useInWorldGraphicRadiusOverride)
				{
					onScreenPos = new Vector3(0, Screen.height - (Offset.y + inWorldGraphicRadius), 0);
				}
				else
				{
					onScreenPos = new Vector3(0, Screen.height - (Offset.y + onScreenSize.y), 0);
				}
			}
			else if(VerticalAlignment == ScreenVerticalAlignment.Center)
			{
				onScreenPos = new Vector3(0, (Screen.height * 0.5F) + Offset.y, 0);
			}
			
			if(HorizontalAlignment == ScreenHorizontalAlignment.Left)
			{
				if(useInWorldGraphicRadiusOverride)
				{
					// The z of 2 puts the screen point two units in front of the camera when it is
					// turned back into world space.
					onScreenPos += new Vector3(Offset.x + inWorldGraphicRadius, 0, 2);
				}
				else
				{
					onScreenPos += new Vector3(Offset.x + onScreenSize.x, 0, 2);
				}
			}
			else if(HorizontalAlignment == ScreenHorizontalAlignment.Right)
			{
				if(useInWorldGraphicRadiusOverride)
				{
					onScreenPos += new Vector3(Screen.width - (Offset.x + inWorldGraphicRadius), 0, 2);
				}
				else
				{
					onScreenPos += new Vector3(Screen.width - (Offset.x + onScreenSize.x), 0, 2);
				}
			}
			else if(HorizontalAlignment == ScreenHorizontalAlignment.Middle)
			{
				onScreenPos += new Vector3((Screen.width * 0.5F) + Offset.x, 0, 2);
			}
		}
		else
		{
			// With absolute positioning the object goes back to where it was placed in the scene.
			MyTransform.position = cPostmp;
		}
		
		//clear out design-time collider gizmo
		if(collider)
		{
			// The collider is needed only to measure size and is removed once size is known.
			Destroy(collider);
		}
	}
	
	public virtual void UpdateScreenPosFromWorld()
	{
		//not keeping track of size
		onScreenPos = GUIcam.WorldToScreenPoint(transform.position + inWorldOffset);
	}
	
	public enum ScreenHorizontalAlignment
	{
		Left = 0,
		Middle,
		Right,
	}
	public enum ScreenVerticalAlignment
	{
		Top = 0,
		Center,
		Bottom,
	}
}
