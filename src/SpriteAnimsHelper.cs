using UnityEngine;

/// <summary>
/// Plays sprite-sheet animations. The sheet is a grid of Columns x Rows frames, numbered from the
/// top left row by row; an animation is a run of frames on it, shown by moving the material's
/// texture offset and scale to the frame. Without a sheet the renderer keeps its placeholder.
/// </summary>
public class SpriteAnimsHelper : MonoBehaviour
{
	[System.Serializable]
	public class SpriteAnimation
	{
		public string name;
		public int firstFrame;
		public int frameCount = 1;
		public float fps = 12f;
		public bool loop;
	}
	
	public SpriteAnimation[] Animations;
	public string SheetName;
	public int Columns = 1;
	public int Rows = 1;
	
	//index in Animations of the current animation; until one is picked the first one is current
	private int curAnim = -1;
	//frame within the current animation
	private int curFrame = 0;
	private bool playing = false;
	private bool reverse = false;
	//frames due but not shown yet
	private float frameTimer = 0;
	private Material sheetMaterial;
	
	void Start()
	{
		ShowFrame();
	}
	
	void Update()
	{
		if(!playing)
		{
			return;
		}
		
		SpriteAnimation anim = Current();
		if(anim == null || anim.fps <= 0)
		{
			return;
		}
		
		frameTimer += Time.deltaTime * anim.fps;
		//the small margin keeps float sums like 5 x 0.2 from falling a frame late
		int frames = (int)(frameTimer + 0.0001f);
		if(frames > 0)
		{
			frameTimer -= frames;
			MoveFrames(reverse ? -frames : frames);
		}
	}
	
	//plays the named animation (empty: the current one, or the first) from startFrom, or from its
	//first frame (last when reversed); unknown names are ignored
	public void Play(string name = "", int startFrom = -1, bool reverse = false)
	{
		if(!Pick(name))
		{
			return;
		}
		
		this.reverse = reverse;
		if(startFrom >= 0)
		{
			curFrame = Mathf.Min(startFrom, Count() - 1);
		}
		else
		{
			curFrame = reverse ? Count() - 1 : 0;
		}
		frameTimer = 0;
		playing = true;
		ShowFrame();
	}
	
	//stops on the frame shown
	public void Stop()
	{
		playing = false;
	}
	
	//shows a frame of the current animation, clamped to it; playing goes on from there
	public void SetFrame(int frame)
	{
		curFrame = Mathf.Clamp(frame, 0, Count() - 1);
		ShowFrame();
	}
	
	//makes the named animation current and shows its first frame (last when reversed)
	public void SetAnimation(string name, bool play, bool reverse = false)
	{
		if(!Pick(name))
		{
			return;
		}
		
		this.reverse = reverse;
		curFrame = reverse ? Count() - 1 : 0;
		frameTimer = 0;
		playing = play;
		ShowFrame();
	}
	
	//shows the frame at percent (0..1) of the current animation; true when that is its last frame
	public bool ShowFramePercent(float percent, bool stopPlaying = false)
	{
		if(stopPlaying)
		{
			playing = false;
		}
		
		if(Current() == null)
		{
			return percent >= 1;
		}
		
		int count = Count();
		curFrame = Mathf.Clamp((int)(Mathf.Clamp01(percent) * count), 0, count - 1);
		ShowFrame();
		return curFrame == count - 1;
	}
	
	//frame count over fps of the named animation (empty: the current one)
	public float GetLengthSeconds(string name = "")
	{
		SpriteAnimation anim = Current();
		if(!string.IsNullOrEmpty(name))
		{
			int index = IndexOf(name);
			anim = index >= 0 ? Animations[index] : null;
		}
		if(anim == null || anim.fps <= 0)
		{
			return 0;
		}
		return anim.frameCount / anim.fps;
	}
	
	public int GetLengthFrames()
	{
		SpriteAnimation anim = Current();
		return anim != null ? anim.frameCount : 0;
	}
	
	public int GetCurrentFrame()
	{
		return curFrame;
	}
	
	//moves the current animation on by frames (back when negative), wrapping when it loops
	public void AdvanceAnimation(int frames)
	{
		MoveFrames(frames);
	}
	
	private void MoveFrames(int frames)
	{
		SpriteAnimation anim = Current();
		if(anim == null)
		{
			return;
		}
		
		int count = Count();
		int frame = curFrame + frames;
		if(anim.loop)
		{
			frame %= count;
			if(frame < 0)
			{
				frame += count;
			}
		}
		else
		{
			frame = Mathf.Clamp(frame, 0, count - 1);
			//a one-shot animation stops on the end it plays toward
			if(playing && frame == (reverse ? 0 : count - 1))
			{
				playing = false;
			}
		}
		
		curFrame = frame;
		ShowFrame();
	}
	
	private bool Pick(string name)
	{
		if(string.IsNullOrEmpty(name))
		{
			return Current() != null;
		}
		
		int index = IndexOf(name);
		if(index < 0)
		{
			return false;
		}
		curAnim = index;
		return true;
	}
	
	private int IndexOf(string name)
	{
		if(Animations != null)
		{
			for(int i = 0; i < Animations.Length; ++i)
			{
				if(Animations[i] != null && Animations[i].name == name)
				{
					return i;
				}
			}
		}
		return -1;
	}
	
	private SpriteAnimation Current()
	{
		if(Animations == null || Animations.Length == 0)
		{
			return null;
		}
		if(curAnim < 0 || curAnim >= Animations.Length)
		{
			curAnim = 0;
		}
		return Animations[curAnim];
	}
	
	private int Count()
	{
		SpriteAnimation anim = Current();
		return anim != null ? Mathf.Max(1, anim.frameCount) : 1;
	}
	
	private void ShowFrame()
	{
		SpriteAnimation anim = Current();
		if(anim == null || string.IsNullOrEmpty(SheetName) || renderer == null)
		{
			return;
		}
		
		if(sheetMaterial == null)
		{
			Material sheet = TPackManager.GetSheet(SheetName);
			if(sheet == null)
			{
				return;
			}
			//an own copy, so each sprite moves its own offset
			sheetMaterial = new Material(sheet);
			renderer.material = sheetMaterial;
		}
		
		int columns = Mathf.Max(1, Columns);
		int rows = Mathf.Max(1, Rows);
		int frame = anim.firstFrame + curFrame;
		int column = frame % columns;
		int row = (frame / columns) % rows;
		
		//texture coordinates start at the bottom left
		sheetMaterial.mainTextureScale = new Vector2(1f / columns, 1f / rows);
		sheetMaterial.mainTextureOffset = new Vector2((float)column / columns, 1f - (float)(row + 1) / rows);
	}
}
