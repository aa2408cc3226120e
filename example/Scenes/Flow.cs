using UnityEngine;

namespace Example
{
	/// <summary>The game's flow scenes: intro, menu, loader, waiting room and feeding.</summary>
	public static partial class Scenes
	{
		/// <summary>The waiting room's animals: AnimalName, which is also the object's name, and its minigame scene.</summary>
		public static readonly string[] Animals = {
			"Cat", "Kanarie", "Grodilainen", "Kanin", "Duva",
			"Spider", "Dog", "Turtle", "Undulat", "Worm",
			"Leguan", "Marsvin", "Mus", "Snakey", "Snigel" };

		/// <summary>The waiting room camera's usual x; the room spans WaitingRoomLimits.</summary>
		const float RoomCameraX = 1.58f;

		/// <summary>Scene 0: a white screen while Intro starts MelreDor, asks for the movie and loads the menu.</summary>
		public static void _Intro()
		{
			MainCamera();
			var white = new Texture2D(1, 1);
			white.name = "white";
			Obj("Intro", 0, 0).AddComponent<Intro>().white = white;
		}

		/// <summary>The menu: the Play button, the logo (GUI_Button_Play hides it as it starts) and the buzzing menu fly.</summary>
		public static void _Menu()
		{
			GuiController();
			MainCamera();
			Walls();

			var play = GuiButton<GUI_Button_Play>("Play", 1.2f,
				GUI_Element.ScreenVerticalAlignment.Center, GUI_Element.ScreenHorizontalAlignment.Middle, new Vector3(0, -120, 0));
			play.AppearSound = Art.Sound("PlayAppear");
			play.TouchSound = Art.Sound("PlayTouch");
			play.ReleaseSound = Art.Sound("PlayRelease");

			var logo = Obj("Logo", 0, 0, 2, GuiRoot());
			logo.AddComponent<MeshRenderer>();
			logo.AddComponent<SphereCollider>().radius = 2f;
			var logoElement = logo.AddComponent<GUI_BasicObject>();
			logoElement.VerticalAlignment = GUI_Element.ScreenVerticalAlignment.Top;
			logoElement.HorizontalAlignment = GUI_Element.ScreenHorizontalAlignment.Middle;
			logoElement.Offset = new Vector3(0, 40, 0);

			var fly = Obj("MenuFly", -3, 2, 0);
			fly.AddComponent<AudioSource>();
			var body = fly.AddComponent<Rigidbody2D>();
			body.gravityScale = 0;
			var circle = fly.AddComponent<CircleCollider2D>();
			circle.radius = 0.3f;
			circle.sharedMaterial = new PhysicsMaterial2D("MenuFly");
			circle.sharedMaterial.bounciness = 0.8f;
			Art.Sprite(fly, Art.Frames("Fly", 2, 24f, true), Art.Frames("Idle", 1));
			var leguanFly = fly.AddComponent<LeguanFly>();
			leguanFly.isMenuFly = true;
			leguanFly.FlyAudioClip = Art.Sound("FlyBuzz", 1f);
		}

		/// <summary>The empty scene loaded between two scenes.</summary>
		public static void _Loader()
		{
		}

		/// <summary>
		/// The waiting room: one CharacterSelect_Character per minigame in five columns and three rows, all on screen with
		/// the camera at its usual x; Back (top left) and Home (top right).
		/// </summary>
		public static void _CharacterSelect()
		{
			GuiController();
			var cam = MainCamera();
			cam.transform.position = new Vector3(RoomCameraX, 0, -10);
			cam.gameObject.AddComponent<CharacterSelect_Camera>().WaitingRoomLimits = new Vector2(RoomCameraX - 4f, RoomCameraX);

			var prefabs = Prefabs();
			for (int i = 0; i < Animals.Length; i++)
			{
				string animal = Animals[i];
				var go = Obj(animal, RoomCameraX + (i % 5 - 2) * 2.6f, 2.2f - (i / 5) * 2.5f, 0);
				go.AddComponent<BoxCollider2D>().size = new Vector2(2.2f, 2.2f);
				var character = go.AddComponent<CharacterSelect_Character>();
				character.AnimalName = animal;
				character.MinigameScene = "Heal_" + animal;
				character.SickPrefab = AnimalLook(animal + "_sick", prefabs);
				character.HealedPrefab = AnimalLook(animal + "_healed", prefabs);
			}

			var back = GuiButton<GUI_Button_Back>("Back", 0.6f,
				GUI_Element.ScreenVerticalAlignment.Top, GUI_Element.ScreenHorizontalAlignment.Left, new Vector3(20, 20, 0));
			back.LoadLevelName = "_Menu";
			back.TransitionType = GUI_Controller.TransitionType.Fade;
			back.TouchSound = Art.Sound("BackTouch");

			var home = GuiButton<GUI_Button_Home>("Home", 0.6f,
				GUI_Element.ScreenVerticalAlignment.Top, GUI_Element.ScreenHorizontalAlignment.Right, new Vector3(20, 20, 0));
			home.TouchSound = Art.Sound("HomeTouch");
		}

		/// <summary>
		/// Feeding: the animal with its mouth (checked by position, the mouth has no collider), two foods bitten piece by
		/// piece (Food, dragged on a spring), an old-style food that follows the finger, a fly to play with, the table and
		/// the screen's walls.
		/// </summary>
		public static void _Feeding()
		{
			GuiController();
			MainCamera();
			Walls();

			var animal = Obj("FeedAnimal", 0, 1.5f, 1);
			animal.AddComponent<MeshRenderer>();
			animal.AddComponent<AudioSource>();
			var mouth = Obj("Mouth", 0, 1.2f, 0);
			mouth.AddComponent<MouthScript>();
			var feed = animal.AddComponent<Feed_Animal>();
			feed.FeedTransform = mouth.transform;

			var table = Obj("Table", 0, -4.5f, 0);
			table.AddComponent<BoxCollider2D>().size = new Vector2(14f, 1f);

			var sparkle = Obj("Sparkle", 0, 1.5f, -1);
			sparkle.AddComponent<ParticleSystem>();
			sparkle.AddComponent<KillParticle>();

			var bites = new[] { Art.Sound("Bite1", 0.3f), Art.Sound("Bite2", 0.3f) };
			var bumps = new[] { Art.Sound("Bump", 0.2f) };
			FoodPiece("Apple", -4.5f, 3, bites, bumps);
			FoodPiece("Carrot", -1.5f, 4, bites, bumps);

			var cookie = Obj("Cookie", 2.5f, -3.2f, 0);
			var cookieLook = Obj("CookieLook", 0, 0, 0, cookie.transform);
			Art.Sprite(cookieLook, Art.Frames("Eat", 3));
			var crumbs = Obj("Crumbs", 0, 0, 0, cookie.transform);
			crumbs.AddComponent<ParticleSystem>().playOnAwake = false;
			var old = cookie.AddComponent<Food_oldstyle>();
			old.ParticleColors = new[] { new Color(0.8f, 0.6f, 0.3f), new Color(0.6f, 0.4f, 0.2f) };

			var fly = Obj("FoodFly", 4.5f, 2.5f, 0);
			var flyBody = fly.AddComponent<Rigidbody2D>();
			flyBody.gravityScale = 0;
			flyBody.drag = 4f;
			flyBody.angularDrag = 2f;
			fly.AddComponent<CircleCollider2D>().radius = 0.3f;
			Art.Source(fly, Art.Sound("FoodFlyBuzz", 1f)).loop = true;
			Art.Sprite(fly, Art.Frames("Fly", 2, 24f, true), Art.Frames("Idle", 1));
			var foodFly = fly.AddComponent<FoodFly>();
			foodFly.TurnSpeeds = new Vector2(-3f, 3f);
			foodFly.MoveSpeeds = new Vector2(1f, 4f);
		}

		/// <summary>A Food on the table: its look (one frame a piece) and one collider per piece, largest first.</summary>
		static Food FoodPiece(string name, float x, int pieces, AudioClip[] bites, AudioClip[] bumps)
		{
			var go = Obj(name, x, -3.2f, 0);
			var look = Obj(name + "Look", 0, 0, 0, go.transform);
			Art.Sprite(look, Art.Frames("Eat", pieces));
			var crumbs = Obj(name + "Crumbs", 0, 0, 0, go.transform);
			crumbs.AddComponent<ParticleSystem>().playOnAwake = false;

			var cache = new GameObject[pieces];
			for (int i = 0; i < pieces; i++)
			{
				cache[i] = Obj(name + "Collider" + i, 0, 0, 0, go.transform);
				cache[i].AddComponent<CircleCollider2D>().radius = 1f - 0.05f * i;
			}

			var body = go.AddComponent<Rigidbody2D>();
			body.gravityScale = 1f;
			var food = go.AddComponent<Food>();
			food.MyColliderCache = cache;
			food.BiteSounds = bites;
			food.CollisionSounds = bumps;
			return food;
		}

		/// <summary>Static walls just outside the main camera's view, so what flies or falls stays on screen.</summary>
		static void Walls()
		{
			var walls = Obj("Walls", 0, 0, 0);
			Wall("WallLeft", -7.2f, 0, 1f, 12f, walls.transform);
			Wall("WallRight", 7.2f, 0, 1f, 12f, walls.transform);
			Wall("Ceiling", 0, 5.5f, 16f, 1f, walls.transform);
			Wall("Floor", 0, -5.5f, 16f, 1f, walls.transform);
		}

		static void Wall(string name, float x, float y, float w, float h, Transform parent)
		{
			Obj(name, x, y, 0, parent).AddComponent<BoxCollider2D>().size = new Vector2(w, h);
		}

		/// <summary>
		/// A GUI button under the GUI_Controller (or under this scene's copy when none survives), hit within `radius`
		/// (GUI camera units) of the spot its alignment and offset (pixels at 720 high) give.
		/// </summary>
		static T GuiButton<T>(string name, float radius, GUI_Element.ScreenVerticalAlignment v,
			GUI_Element.ScreenHorizontalAlignment h, Vector3 offset) where T : GUI_Button_Abstract
		{
			var go = Obj(name, 0, 0, 2, GuiRoot());
			go.AddComponent<MeshRenderer>();
			go.AddComponent<SphereCollider>().radius = radius;
			var button = go.AddComponent<T>();
			button.VerticalAlignment = v;
			button.HorizontalAlignment = h;
			button.Offset = offset;
			return button;
		}

		/// <summary>
		/// Where a scene's GUI pieces hang: a root object at the GUI camera's place. Not under the GUI_Controller, whose
		/// copy in this scene destroys itself when one survives from an earlier scene.
		/// </summary>
		static Transform GuiRoot()
		{
			var root = GameObject.Find("GUI");
			if (root == null)
				root = Obj("GUI", 0, 100, 0);
			return root.transform;
		}

		static GameObject AnimalLook(string name, Transform prefabs)
		{
			var go = Obj(name, 0, 0, 0, prefabs);
			go.AddComponent<MeshRenderer>();
			return go;
		}
	}
}
