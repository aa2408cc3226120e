using UnityEngine;

namespace Example
{
	/// <summary>
	/// The budgie, worm, iguana, guinea pig, mouse, snake and snail minigames: each controller with every piece its
	/// scripts find or are given, in blank placeholder art, laid out on screen (world x about [-6.6, 6.6], y [-5, 5]).
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>
		/// Budgie: the gum hangs from the beak at "TuggummiGrabSpot" (0, 0.5); a drag from there 3 units down pulls a
		/// piece out; five pulls free the beak and the bird flies off.
		/// </summary>
		public static void Heal_Undulat()
		{
			GuiController();
			MainCamera();

			var bird = Obj("undulat", 0, 2f, 1f);
			bird.AddComponent<MeshRenderer>();
			var birdAnim = Art.Anim(bird, Art.Clip("Idle", 2f), Art.Clip("Select", 0.5f), Art.Clip("Fly", 2.5f));
			birdAnim.clip.wrapMode = WrapMode.Loop;

			// The gum lump in the beak, one size for each pull left; BigGumParts[n - 1] shows while n pulls are left.
			var parts = new GameObject[5];
			for (int i = 0; i < parts.Length; i++)
			{
				parts[i] = Obj("BigGum" + (i + 1), 0, -1.5f, -0.1f, bird.transform);
				parts[i].AddComponent<MeshRenderer>();
				parts[i].SetActive(i == parts.Length - 1);
			}

			var grabSpot = Obj("TuggummiGrabSpot", 0, 0.5f, 0);
			var gum = Obj("Tuggummi", 0, 0.5f, -0.5f);
			var gumAnim = Art.Anim(gum, Art.Clip("Idle", 2f), Art.Clip("Select", 0.5f), Art.Clip("Fly", 2.5f));
			gumAnim.clip.wrapMode = WrapMode.Loop;
			gumAnim.playAutomatically = false;
			var root = Obj("TuggummiRoot", 0, 0, 0, gum.transform);
			var scale = Obj("TuggummiScale", 0, 0, 0, root.transform);
			scale.AddComponent<MeshRenderer>();
			var tip = Obj("TuggummiSpets", 0, -0.3f, 0, root.transform);
			tip.AddComponent<MeshRenderer>();

			var heal = Obj("Heal_Undulat", 0, 0, 0);
			Art.Source(heal);
			var undulat = heal.AddComponent<Heal_Undulat>();
			undulat.TuggummiObj = gum;
			undulat.BirdTransform = bird.transform;
			undulat.TuggummiRootJoint = root.transform;
			undulat.TuggummiSpetsJoint = tip.transform;
			undulat.TuggummiGrabSpot = grabSpot.transform;
			undulat.TuggummiScaleJoint = scale.transform;
			undulat.BigGumParts = parts;
			undulat.birdHeighOffsets = new float[] { 0.3f, 0.2f, 0.1f, 0.05f };
			undulat.GumParticle = BParticles("GumParticle", 0, 0, -1f, null);
			undulat.GumSplats = BParticles("GumSplats", 0, 0, -1f, null);
			undulat.BirdAnim = birdAnim;
			undulat.GumAnim = gumAnim;
			undulat.GumPick = Art.Sound("GumPick", 0.3f);
			undulat.GumSound = Art.Sound("GumSound", 0.5f);
			undulat.Chirps = BSounds("Chirp", 5, 0.4f);
			undulat.ChirpLong = Art.Sound("ChirpLong", 1f);
		}

		/// <summary>
		/// Worm: a touch below the screen's middle holds the tail, above it the head; pulling it 77 pixels toward the
		/// middle takes a step of the knot, pushing it away undoes one; the third pull, let go, unties it.
		/// </summary>
		public static void Heal_Worm()
		{
			GuiController();
			MainCamera();

			var worm = Obj("worm", 0, 0, 1f);
			var body = Obj("WormBody", 0, 0, 0, worm.transform);
			var face = Obj("WormFace", 0, 1.5f, -0.1f, worm.transform);
			var head = Obj("WormHead", 0, 3f, -0.1f, worm.transform);
			var tail = Obj("WormTail", 0, -3f, -0.1f, worm.transform);
			var knot = Obj("Knot", 0, 0, -0.2f, worm.transform);
			var fullbody = Obj("WormFullBody", 0, 0, -0.3f, worm.transform);
			var eyes = Obj("WormEyes", 0, 3.3f, -0.2f, worm.transform);
			var ouch = Art.Source(Obj("Ouch", 0, 0, 0, worm.transform));

			var heal = Obj("Heal_Worm", 0, 0, 0);
			var healWorm = heal.AddComponent<Heal_Worm>();
			heal.audio.playOnAwake = false;
			healWorm.BasicParts = new SpriteAnimsHelper[] { BWormLook(body), BWormLook(face) };
			healWorm.HeadParts = new SpriteAnimsHelper[] { BWormEnd(head) };
			healWorm.TailParts = new SpriteAnimsHelper[] { BWormEnd(tail) };
			// Frame n + 1 shows the knot after n steps; frame 4 is the last loosened pull.
			healWorm.Knot = Art.Sprite(knot, Art.Frames("Knot", 5));
			healWorm.Fullbody = Art.Sprite(fullbody, Art.Frames("Still", 1), Art.Frames("FullBody", 12), Art.Frames("Kiss", 12));
			healWorm.Eyes = Art.Sprite(eyes, Art.Frames("Open", 1), Art.Frames("Blink", 4));
			healWorm.Hearticles = BParticles("Hearticles", 0, 3f, -1f, null);
			healWorm.OuchSource = ouch;
			healWorm.OuchSounds = BSounds("Ouch", 2, 0.5f);
			healWorm.Stretch = BSounds("Stretch", 3, 0.3f);
			healWorm.Open = BSounds("Open", 3, 0.6f);
			healWorm.Opened = Art.Sound("Opened", 1f);
			healWorm.Kiss = Art.Sound("Kiss", 0.5f);
		}

		static SpriteAnimsHelper BWormLook(GameObject go)
		{
			return Art.Sprite(go,
				Art.Frames("Standard", 6, 12f, true), Art.Frames("Happy", 6, 12f, true), Art.Frames("VeryHappy", 6, 12f, true),
				Art.Frames("Idle1", 12), Art.Frames("Idle2", 12), Art.Frames("Idle3", 12), Art.Frames("Idle4", 12),
				Art.Frames("Angry", 12), Art.Frames("Squash", 4), Art.Frames("FullBody", 12), Art.Frames("Kiss", 12));
		}

		static SpriteAnimsHelper BWormEnd(GameObject go)
		{
			return Art.Sprite(go, Art.Frames("Squash", 6), Art.Frames("Stretch", 6));
		}

		/// <summary>
		/// Iguana: five flies ("Fly1".."Fly5") buzz on the right; one dragged to the mouth ("LeguanMouth", about screen
		/// (258, 407)) is eaten; the last one ends it. A push-away ring ("blocker") keeps free flies off the mouth.
		/// </summary>
		public static void Heal_Leguan()
		{
			GuiController();
			MainCamera();
			Walls();

			var leguan = Obj("leguan", -4.5f, -1f, 1f);
			leguan.AddComponent<MeshRenderer>();
			var idle = Art.Clip("leguanMinigameIdle", 2f);
			idle.wrapMode = WrapMode.Loop;
			Art.Anim(leguan, idle, Art.Clip("leguanMinigameInteract", 0.8f));

			var face = Obj("LeguanFace", 0.5f, 1.3f, -0.5f, leguan.transform);
			var faceAnim = Art.Sprite(face,
				Art.Frames("Idle", 6, 12f, true), Art.Frames("Open", 4, 12f, true), Art.Frames("OpenToIdle", 4),
				Art.Frames("Spit", 8), Art.Frames("SpitToIdle", 4), Art.Frames("Smile", 12));

			var mouth = Obj("LeguanMouth", -3.3f, 0.3f, 0);
			var flyTrigger = Obj("flytrigger", -3.3f, 0.3f, 0).AddComponent<CircleCollider2D>();
			flyTrigger.radius = 2.5f;
			flyTrigger.isTrigger = true;
			var blocker = Obj("blocker", -3.3f, 0.3f, 0);
			var ring = blocker.AddComponent<CircleCollider2D>();
			ring.radius = 2f;
			ring.isTrigger = true;
			blocker.AddComponent<PushAway2D>();

			var heal = Obj("Heal_Leguan", 0, 0, 0);
			Art.Source(heal, Art.Sound("LeguanSmile", 1f));
			heal.AddComponent<Heal_Leguan>().FaceAnim = faceAnim;

			var picks = BSounds("FlyPick", 2, 0.3f);
			var buzz = Art.Sound("FlyBuzz", 1f);
			var eaten = BSounds("FlyEaten", 2, 0.4f);
			var spots = new Vector2[] { new Vector2(1f, 2.5f), new Vector2(4f, 3f), new Vector2(2.5f, 0), new Vector2(5f, -1f), new Vector2(2f, -3f) };
			for (int i = 0; i < spots.Length; i++)
			{
				var fly = Obj("Fly" + (i + 1), spots[i].x, spots[i].y, 0);
				Art.Source(fly);
				var rb = fly.AddComponent<Rigidbody2D>();
				rb.gravityScale = 0;
				rb.angularDrag = 20f;
				var circle = fly.AddComponent<CircleCollider2D>();
				circle.radius = 0.3f;
				circle.sharedMaterial = new PhysicsMaterial2D("Fly");
				circle.sharedMaterial.bounciness = 0.6f;
				Art.Sprite(Obj("FlySprite", 0, 0, 0, fly.transform), Art.Frames("Fly", 2, 24f, true));
				var leguanFly = fly.AddComponent<LeguanFly>();
				leguanFly.MoveToTransform = mouth.transform;
				leguanFly.PickAudioClips = picks;
				leguanFly.FlyAudioClip = buzz;
				leguanFly.CorrectAudioClips = eaten;
			}
		}

		/// <summary>
		/// Guinea pig: tap the toothpaste ("ToothPasteButton", bottom right) to squeeze it; after 2 s the brush is
		/// handed over at the mouth and slides in; then scrub anywhere (a drag of 200 pixels or more) and let go.
		/// </summary>
		public static void Heal_Marsvin()
		{
			GuiController();
			var cam = MainCamera();

			var face = Obj("Face", 0, 0.5f, 1f);
			face.AddComponent<MeshRenderer>();
			var eyes = Obj("Eyes", 0, 2.3f, 0.5f);
			eyes.AddComponent<MeshRenderer>();
			var cheekLeft = Obj("CheekLeft", -2f, -0.8f, 0.5f);
			cheekLeft.AddComponent<MeshRenderer>();
			var cheekRight = Obj("CheekRight", 2f, -0.8f, 0.5f);
			cheekRight.AddComponent<MeshRenderer>();
			var mouth = Obj("Mouth", 0, -1.5f, 0.5f);
			mouth.AddComponent<MeshRenderer>();
			var junkLeft = Obj("JunkBetweenTeeth1", -0.4f, -1.6f, 0.4f);
			junkLeft.AddComponent<MeshRenderer>();
			junkLeft.AddComponent<JunkBetweenTeeth>();
			var junkRight = Obj("JunkBetweenTeeth2", 0.5f, -1.5f, 0.4f);
			junkRight.AddComponent<MeshRenderer>();
			junkRight.AddComponent<JunkBetweenTeeth>();

			// The brush the player scrubs with: handed over (activated) by the toothpaste button at the spot of the
			// GUI brush, where it slides in from below and shows its Start animation before the Full brushing frames.
			var brush = Obj("ToothBrush", 1f, -1.5f, -2.5f);
			brush.SetActive(false);
			var brushSprite = Obj("ToothBrushSprite", 0, 0, 0, brush.transform);
			Art.Sprite(brushSprite, Art.Frames("Start", 6), Art.Frames("Full", 24));
			var paste = Obj("ToothPaste", -1f, 0, -0.1f, brush.transform);
			paste.AddComponent<ParticleSystem>().emissionRate = 0;
			var brushIn = Obj("ToothBrushIn", 0, -2f, 0, brush.transform);
			brushIn.AddComponent<MeshRenderer>();
			var brushInTarget = Obj("ToothBrushInTarget", 1f, -1.5f, -2.5f);
			Art.Source(brush);
			var scrub = brush.AddComponent<ScrubObject_SpriteAnim>();
			scrub.InTransform = brushInTarget.transform;
			scrub.InObject = brushIn.transform;
			scrub.inTime = 0.5f;
			scrub.InAudioClip = Art.Sound("BrushIn", 0.5f);
			scrub.PickAudioClips = BSounds("BrushPick", 2, 0.3f);
			scrub.FinishAudioClip = Art.Sound("BrushFinish", 1f);
			scrub.CancelAudioClip = Art.Sound("BrushCancel", 0.3f);

			// The controller sits on the main camera (it turns touches into world points with its own camera).
			Art.Source(cam.gameObject, Art.Sound("Brushing", 1f)).loop = true;
			var marsvin = cam.gameObject.AddComponent<Heal_Marsvin>();
			marsvin.EyesTransform = eyes.transform;
			marsvin.CheekLeft = cheekLeft.transform;
			marsvin.CheekRight = cheekRight.transform;
			marsvin.Mouth = mouth.transform;
			marsvin.ToothPaste = paste.transform;
			marsvin.Face = face.transform;
			marsvin.ToothBrush = scrub;

			// The toothpaste tube, a GUI button at the bottom right; the GUI brush marks where the real one appears
			// (the GUI camera at (0, 100) shows the same offsets as the main camera at (0, 0)).
			var gui = GuiRoot();
			var guiBrush = Obj("GUIToothBrush", 1f, -1.5f, 2f, gui);
			var tube = Obj("ToothPasteButton", 4.5f, -3.5f, 2f, gui);
			var tubeMesh = Obj("ToothPasteTube", 0, 0, 0, tube.transform);
			tubeMesh.AddComponent<MeshRenderer>();
			var tubeFilter = tubeMesh.AddComponent<MeshFilter>();
			tubeFilter.mesh = new Mesh();
			Art.Sprite(Obj("ToothPasteAnim", 0, 0.5f, -0.1f, tube.transform), Art.Frames("Toothpaste", 10));
			tube.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
			var squeeze = Art.Sound("Squeeze", 0.5f);
			Art.Source(tube);
			tube.audio.clip = squeeze;
			var button = tube.AddComponent<ToothPasteButton>();
			button.TouchSound = squeeze;
			button.useAbsoluteWorldPosition = true;
			button.interactiveToothbrush = brush;
			button.GUIToothBrush = guiBrush.transform;
			button.SqueezedMesh = new Mesh();
			button.ToothPasteMF = tubeFilter;
			button.AwayAudioClip = Art.Sound("ToothPasteAway", 0.5f);
			button.awayAudioDelay = 0.5f;
		}

		/// <summary>
		/// Mouse: five bubbles ("Bubble1".."Bubble5") drift above the mouse; a tap on one bursts it, a tap beside
		/// them splashes; the last one ends it.
		/// </summary>
		public static void Heal_Mus()
		{
			GuiController();
			MainCamera();
			Walls();

			var mus = Obj("mus", 0, -3.8f, 1f);
			mus.AddComponent<MeshRenderer>();
			var idle = Art.Clip("musMinigameIdle", 2f);
			idle.wrapMode = WrapMode.Loop;
			Art.Anim(mus, idle, Art.Clip("musMinigameInteract", 0.8f));
			// A shelf over the mouse keeps the bubbles in the upper part.
			Obj("Shelf", 0, -2.5f, 0).AddComponent<BoxCollider2D>().size = new Vector2(16f, 0.4f);

			var cheese = Obj("ost", 2.5f, -3.8f, 0.5f);
			cheese.AddComponent<MeshRenderer>();
			var ostAnim = Art.Anim(cheese, Art.Clip("ostEat", 1.5f));
			ostAnim.playAutomatically = false;

			var heal = Obj("Heal_Mus", 0, 1.2f, 0);
			Art.Source(heal);
			var healMus = heal.AddComponent<Heal_Mus>();
			healMus.missPS = BParticles("MissSplash", 0, 0, -1f, null);
			healMus.ostAnim = ostAnim;
			healMus.MissBubbleClip = Art.Sound("MissBubble", 0.3f);
			healMus.HitBubbleClips = BSounds("HitBubble", 3, 0.4f);
			healMus.OstClip = Art.Sound("Ost", 0.5f);
			healMus.EatCrisp = Art.Sound("EatCrisp", 0.5f);

			var spots = new Vector2[] { new Vector2(-4f, 3f), new Vector2(-1.5f, 1f), new Vector2(1f, 3.2f), new Vector2(3.5f, 0.5f), new Vector2(5f, 3f) };
			for (int i = 0; i < spots.Length; i++)
			{
				var bubble = Obj("Bubble" + (i + 1), spots[i].x, spots[i].y, 0);
				bubble.tag = "Bubble";
				var rb = bubble.AddComponent<Rigidbody2D>();
				rb.gravityScale = 0;
				rb.drag = 0.5f;
				bubble.AddComponent<CircleCollider2D>().radius = 0.6f;
				// The bubble's skin bounces (its clip is the skin's name + "Bounce") when two bubbles meet.
				var skin = Obj("bubble", 0, 0, 0, bubble.transform);
				skin.AddComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh();
				Art.Anim(skin, Art.Clip("bubbleBounce", 0.5f)).playAutomatically = false;
				BParticles("BubbleBurst", 0, 0, -0.5f, bubble.transform);
				bubble.AddComponent<Bubble>();
			}
		}

		/// <summary>
		/// Snake: six egg pieces ("EggPiece1".."EggPiece6") around (0, -1); each tap on the egg cracks one more; after
		/// five cracks the egg breaks and the baby snake whistles.
		/// </summary>
		public static void Heal_Snakey()
		{
			GuiController();
			MainCamera();

			var leftWall = Obj("LeftWall", -7f, 0, 0).AddComponent<BoxCollider2D>();
			leftWall.size = new Vector2(1f, 12f);
			var rightWall = Obj("RightWall", 7f, 0, 0).AddComponent<BoxCollider2D>();
			rightWall.size = new Vector2(1f, 12f);
			Obj("Floor", 0, -5.5f, 0).AddComponent<BoxCollider2D>().size = new Vector2(16f, 1f);

			var orm = Obj("orm", 0, -1f, 1f);
			var ormSprite = Art.Sprite(orm, Art.Frames("Whistle", 12));
			var egg = Obj("Egg", 0, -1f, 0.5f);
			egg.AddComponent<MeshRenderer>();

			var pieces = Obj("EggPieces", 0, -1f, 0);
			int n = 0;
			for (int row = 0; row < 3; row++)
			{
				for (int col = 0; col < 2; col++)
				{
					var piece = Obj("EggPiece" + (++n), col == 0 ? -0.6f : 0.6f, 1.2f - row * 1.2f, 0, pieces.transform);
					piece.AddComponent<MeshRenderer>().enabled = false;
					piece.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 1.2f);
					piece.AddComponent<Rigidbody2D>().isKinematic = true;
					BParticles("Crack", 0, 0, -0.5f, piece.transform);
					piece.AddComponent<EggPiece>();
				}
			}

			var push = Obj("PushAway", 0, -1f, 0);
			var pushRing = push.AddComponent<CircleCollider2D>();
			pushRing.radius = 1.5f;
			pushRing.isTrigger = true;
			push.AddComponent<PushAway2D>();

			var crashClip = Art.Sound("EggCrash", 1f);
			var crash = Art.Source(Obj("EggCrash", 0, -1f, 0), crashClip);

			var heal = Obj("Heal_Snakey", 0, 0, 0);
			Art.Source(heal);
			var snakey = heal.AddComponent<Heal_Snakey>();
			snakey.LeftWall = leftWall;
			snakey.RightWall = rightWall;
			snakey.crackSound = BSounds("Crack", 3, 0.4f);
			snakey.eggCrashSound = crashClip;
			snakey.whistleSound = Art.Sound("Whistle", 1f);
			snakey.EggCrashSource = crash;
			snakey.wholeEgg = egg;
			snakey.PushAwayObj = push;
			snakey.crackParticles = BParticles("CrackParticles", 0, -1f, -1f, null);
			snakey.OrmSprites = new SpriteAnimsHelper[] { ormSprite };
			snakey.PiecesLeftForFinish = 1;
		}

		/// <summary>
		/// Snail: three worms ("Snailworm1".."Snailworm3") at the bottom left; each dragged to the goal
		/// ("SnailGoal", top right, about screen (819, 576)) falls into the labyrinth; the last one ends it.
		/// </summary>
		public static void Heal_Snigel()
		{
			GuiController();
			MainCamera();
			Walls();

			var snail = Obj("snigel", 5f, 3.5f, 1f);
			snail.AddComponent<MeshRenderer>();
			var idle = Art.Clip("snigelMinigameIdle", 2f);
			idle.wrapMode = WrapMode.Loop;
			Art.Anim(snail, idle, Art.Clip("snigelMinigameInteract", 0.8f));

			var labyrinth = Obj("Labyrinth", 0, 0, 2f);
			var labyrinthAnim = Art.Sprite(labyrinth, Art.Frames("Labyrinth", 1));
			var goal = Obj("SnailGoal", 4f, 2.5f, 0);
			var finish = Obj("SnailFinish", 4.5f, 2.5f, 0);

			Obj("Heal_Snigel", 0, 0, 0).AddComponent<Heal_Snigel>().LabyrinthAnim = labyrinthAnim;

			var picks = BSounds("WormPick", 2, 0.3f);
			var corrects = BSounds("WormCorrect", 2, 0.5f);
			var spots = new Vector2[] { new Vector2(-5f, -3.5f), new Vector2(-3f, -3.5f), new Vector2(-5f, -1.5f) };
			for (int i = 0; i < spots.Length; i++)
			{
				var worm = Obj("Snailworm" + (i + 1), spots[i].x, spots[i].y, 0);
				Art.Source(worm);
				worm.AddComponent<Rigidbody2D>().gravityScale = 0;
				worm.AddComponent<CircleCollider2D>().radius = 0.4f;
				Art.Sprite(Obj("SnailwormSprite", 0, 0, -0.1f, worm.transform),
					Art.Frames("Blink", 4), Art.Frames("Idle0", 8), Art.Frames("Idle1", 8), Art.Frames("Turn", 6),
					Art.Frames("TurnBlink", 4), Art.Frames("Fall", 8), Art.Frames("Crawl", 8, 12f, true));
				var snailworm = worm.AddComponent<Snailworm>();
				snailworm.MoveToTransform = goal.transform;
				snailworm.FinishTransform = finish.transform;
				snailworm.PickAudioClips = picks;
				snailworm.CorrectAudioClips = corrects;
			}
		}

		/// <summary>A particle system (not playing on awake) on its own object (local to the parent when one is given).</summary>
		static ParticleSystem BParticles(string name, float x, float y, float z, Transform parent)
		{
			var ps = Obj(name, x, y, z, parent).AddComponent<ParticleSystem>();
			ps.playOnAwake = false;
			return ps;
		}

		/// <summary>count sounds named prefix1, prefix2, ...</summary>
		static AudioClip[] BSounds(string prefix, int count, float seconds)
		{
			var clips = new AudioClip[count];
			for (int i = 0; i < count; i++)
				clips[i] = Art.Sound(prefix + (i + 1), seconds);
			return clips;
		}
	}
}
