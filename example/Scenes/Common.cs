using UnityEngine;

namespace Example
{
	/// <summary>Blank placeholder art: named clips with lengths, sprite animations with frame counts, silent sounds.</summary>
	public static class Art
	{
		public static AnimationClip Clip(string name, float length, params AnimationEvent[] events)
		{
			var clip = new AnimationClip();
			clip.name = name;
			clip.length = length;
			foreach (var e in events)
				clip.AddEvent(e);
			return clip;
		}

		public static AudioClip Sound(string name, float seconds = 0.5f)
		{
			const int frequency = 44100;
			return AudioClip.Create(name, Mathf.Max(1, (int)(seconds * frequency)), 1, frequency, false, false);
		}

		/// <summary>Adds (or reuses) the object's Animation and gives it the clips; the first clip is its default clip.</summary>
		public static Animation Anim(GameObject go, params AnimationClip[] clips)
		{
			var anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
			foreach (var c in clips)
				anim.AddClip(c, c.name);
			if (clips.Length > 0)
				anim.clip = clips[0];
			return anim;
		}

		/// <summary>A SpriteAnimsHelper (with a MeshRenderer) whose animations follow each other on one sheet named after the object.</summary>
		public static SpriteAnimsHelper Sprite(GameObject go, params SpriteAnimsHelper.SpriteAnimation[] anims)
		{
			if (go.GetComponent<MeshRenderer>() == null)
				go.AddComponent<MeshRenderer>();
			var helper = go.AddComponent<SpriteAnimsHelper>();
			int frame = 0;
			foreach (var a in anims)
			{
				a.firstFrame = frame;
				frame += a.frameCount;
			}
			helper.Animations = anims;
			helper.SheetName = go.name;
			helper.Columns = Mathf.Max(1, frame);
			helper.Rows = 1;
			return helper;
		}

		public static AnimationEvent Event(float time, string function)
		{
			var e = new AnimationEvent();
			e.time = time;
			e.functionName = function;
			return e;
		}

		/// <summary>An AudioSource on the object that stays quiet until a script plays it.</summary>
		public static AudioSource Source(GameObject go, AudioClip clip = null)
		{
			var s = go.AddComponent<AudioSource>();
			s.playOnAwake = false;
			s.clip = clip;
			return s;
		}

		public static SpriteAnimsHelper.SpriteAnimation Frames(string name, int frameCount, float fps = 12f, bool loop = false)
		{
			var a = new SpriteAnimsHelper.SpriteAnimation();
			a.name = name;
			a.frameCount = frameCount;
			a.fps = fps;
			a.loop = loop;
			return a;
		}
	}

	/// <summary>The build's scenes, each made in code; the minigame builders are in Minigames*.cs.</summary>
	public static partial class Scenes
	{
		/// <summary>The build's scene builders in build order; each scene is named after its builder.</summary>
		static System.Action[] Build
		{
			get
			{
				return new System.Action[] {
					_Intro, _Menu, _Loader, _CharacterSelect,
					Heal_Cat, Heal_Kanarie, Heal_Grodilainen, Heal_Kanin, Heal_Duva, Heal_Spider, Heal_Dog, Heal_Turtle,
					Heal_Undulat, Heal_Worm, Heal_Leguan, Heal_Marsvin, Heal_Mus, Heal_Snakey, Heal_Snigel,
					_Feeding };
			}
		}

		/// <summary>The scene names by build index.</summary>
		public static string[] Names
		{
			get { return System.Array.ConvertAll(Build, b => b.Method.Name); }
		}

		/// <summary>Registers every scene in build order (0 _Intro, 1 _Menu, 2 _Loader, 3 _CharacterSelect, minigames, _Feeding).</summary>
		public static void RegisterAll()
		{
			foreach (var build in Build)
				Host.RegisterScene(build.Method.Name, build);
		}

		/// <summary>An empty object at (x, y, z), local to the parent when one is given.</summary>
		public static GameObject Obj(string name, float x, float y, float z = 0f, Transform parent = null)
		{
			var go = new GameObject(name);
			if (parent != null)
			{
				go.transform.parent = parent;
				go.transform.localPosition = new Vector3(x, y, z);
			}
			else go.transform.position = new Vector3(x, y, z);
			return go;
		}

		/// <summary>
		/// An inactive holder for prefab templates (as Unity's prefab assets, outside the scene): Instantiate's copies of
		/// its children come out active, the templates themselves never wake and GameObject.Find does not see them.
		/// </summary>
		public static Transform Prefabs(Transform parent = null)
		{
			var holder = Obj("Prefabs", 0, -100, 0, parent);
			holder.SetActive(false);
			return holder.transform;
		}

		/// <summary>The scene's main camera: orthographic, at (0, 0, -10), tagged MainCamera.</summary>
		public static Camera MainCamera(float orthoSize = 5f)
		{
			var go = Obj("Main Camera", 0, 0, -10);
			go.tag = "MainCamera";
			var cam = go.AddComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = orthoSize;
			go.AddComponent<AudioListener>();
			return cam;
		}

		/// <summary>
		/// The GUI_Controller object every scene carries, as each Unity scene did: at (0, 100, 0) with its own orthographic
		/// camera (size 5), the fade and white planes, both loaders, the curtain, stars and clouds prefabs, the music
		/// sources and clips, the reset flerp with its home and restart buttons, VirtualTouch and the PauseHandler. Built
		/// inactive and switched on at the end, so GUI_Controller's Awake sees its fields set (a later copy destroys itself).
		/// </summary>
		public static GameObject GuiController()
		{
			var go = Obj("GUI_Controller", 0, 100, 0);
			go.SetActive(false);
			var t = go.transform;

			var cam = go.AddComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = 5f;

			var gc = go.AddComponent<GUI_Controller>();
			go.AddComponent<VirtualTouch>();
			// Here rather than in one scene, so the music setting is read again on resume wherever the game is.
			go.AddComponent<PauseHandler>();

			// Screen covers, just in front of the GUI camera.
			var fade = Obj("FadePlane", 0, 0, 1f, t);
			gc.FadePlane = fade.AddComponent<MeshRenderer>();
			gc.FadePlane.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
			var white = Obj("WhitePlane", 0, 0, 1.5f, t);
			white.AddComponent<MeshRenderer>();
			white.SetActive(false);
			gc.WhitePlane = white;

			gc.LoaderNoColor = Loader("LoaderNoColor", t);
			gc.LoaderColor = Loader("LoaderColor", t);

			// Curtain prefabs: templates (inactive holder), each switch puts a copy in front of the GUI camera.
			var prefabs = Prefabs(t);
			gc.RegularGardinPrefab = Curtain("Gardin", 1.0f, prefabs);
			gc.StarGardinPrefab = Curtain("StarGardin", 1.5f, prefabs);
			gc.CloudGardinPrefab = Curtain("CloudGardin", 1.5f, prefabs);

			gc.GardinOpenSound = Art.Sound("GardinOpen", 1.0f);
			gc.GardinCloseSound = Art.Sound("GardinClose", 1.0f);
			gc.WaitingRoomMusic = Art.Sound("WaitingRoomMusic", 60f);
			gc.MinigameMusic = Art.Sound("MinigameMusic", 60f);
			gc.MinigameMusicIntro = Art.Sound("MinigameMusicIntro", 2f);
			gc.Jingle = Art.Sound("Jingle", 1.5f);
			gc.WakerKlocken = Art.Sound("WakerKlocken", 2f);
			gc.Snore = Art.Sound("Snore", 4f);
			gc.GUI_SoundSource = Source("GUI_Sound", t, false);
			gc.Music_SoundSource = Source("Music", t, true);
			gc.Music_Intro_SoundSource = Source("MusicIntro", t, false);
			gc.Music_JingleSource = Source("Jingle", t, false);

			// The reset flerp waits below the screen; its clips' events move it up on ResetButtonEnter and back
			// down on ResetButtonAway (what the clip curves did in Unity).
			var flerp = Obj("ResetFlerp", 0, FlerpMotion.HiddenY, 2f, t);
			flerp.AddComponent<FlerpMotion>();
			gc.ResetFlerp = Art.Anim(flerp,
				Art.Clip("ResetButtonEnter", 1.0f, Art.Event(0.9f, "Enter")),
				Art.Clip("ResetButtonAway", 1.0f, Art.Event(0.1f, "Away")));
			gc.ResetFlerp.playAutomatically = false;

			var home = Obj("FlerpHome", -1.5f, 0, 0, flerp.transform);
			home.AddComponent<SphereCollider>().radius = 0.8f;
			var homeButton = home.AddComponent<GUI_Button_Home>();
			homeButton.useAbsoluteWorldPosition = true;
			homeButton.ResetFlerp = gc.ResetFlerp;
			gc.FlerpHomeButton = homeButton;

			var restart = Obj("FlerpRestart", 1.5f, 0, 0, flerp.transform);
			restart.AddComponent<SphereCollider>().radius = 0.8f;
			var restartButton = restart.AddComponent<GUI_Button_Reset>();
			restartButton.useAbsoluteWorldPosition = true;
			restartButton.ResetFlerp = gc.ResetFlerp;
			gc.FlerpRestartButton = restartButton;

			go.SetActive(true);
			return go;
		}

		static SpriteAnimsHelper Loader(string name, Transform parent)
		{
			var go = Obj(name, 0, -3.5f, 1f, parent);
			go.AddComponent<LoaderAnim>();
			var helper = Art.Sprite(go, Art.Frames("Load", 20, 12f, false));
			go.SetActive(false);
			return helper;
		}

		static GameObject Curtain(string name, float length, Transform parent)
		{
			var go = Obj(name, 0, 0, 0, parent);
			go.AddComponent<MeshRenderer>();
			var anim = Art.Anim(go, Art.Clip("Close", length), Art.Clip("Open", length));
			anim.playAutomatically = false;
			return go;
		}

		static AudioSource Source(string name, Transform parent, bool loop)
		{
			var s = Art.Source(Obj(name, 0, 0, 0, parent));
			s.loop = loop;
			return s;
		}
	}

	/// <summary>Placeholder for the reset flerp's clip curves: its clip events move it on screen and off again.</summary>
	public class FlerpMotion : MonoBehaviour
	{
		public const float ShownY = -4.2f;
		public const float HiddenY = -8f;

		public void Enter() { Move(ShownY); }
		public void Away() { Move(HiddenY); }

		void Move(float y)
		{
			var p = transform.localPosition;
			p.y = y;
			transform.localPosition = p;
		}
	}
}
