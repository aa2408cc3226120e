using UnityEngine;

namespace Example
{
	/// <summary>
	/// The first eight minigames: cat, canary, frog, rabbit, dove, spider, dog and turtle. Each scene holds its controller
	/// and the pieces its scripts find or are given, laid out on the main camera's view (x in about [-6.6, 6.6],
	/// y in [-5, 5]); pieces that slide in start just off screen.
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>
		/// Cat: the Cotton slides in at the left, on the row of three DirtSpots; wiped clean, the FlaskNew comes in at the
		/// top left and drips Drops onto the Wound above the spots; healed, the patch (DragDropObject) comes in at the
		/// right and goes onto the wound.
		/// </summary>
		public static void Heal_Cat()
		{
			GuiController();
			MainCamera();
			var prefabs = Prefabs();

			Look("CatBody", 0, 0.5f, 3);
			var eyes = Obj("CatEyes", 0, 3.2f, 2);
			var eyeAnim = Art.Sprite(eyes, CatFaces());
			var whiskers = Obj("CatWhiskers", 0, 2.6f, 2);
			var whiskersAnim = Art.Sprite(whiskers, CatFaces());

			for (int i = 0; i < 3; i++)
			{
				var dirt = Obj("Dirt" + i, -3f + 3f * i, -1.5f, 1);
				var spot = dirt.AddComponent<DirtSpots>();
				spot.POWERRR = 250f;
				spot.radius = 1f;
				Art.Sprite(dirt, Art.Frames("Clean", 5));
			}

			var woundGo = Obj("Wound", 0, 1.5f, 1);
			woundGo.AddComponent<BoxCollider2D>().size = new Vector2(1.6f, 0.6f);
			Art.Sprite(woundGo, Art.Frames("Heal", 5));
			var wound = woundGo.AddComponent<Wound>();
			wound.hitsToHeal = 5;

			var cottonGo = Obj("Cotton", -8.5f, -1.5f, 0);
			cottonGo.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
			Art.Source(cottonGo);
			var cotton = cottonGo.AddComponent<Cotton>();
			cotton.InTransform = Obj("CottonIn", -5.5f, -1.5f, 0).transform;
			cotton.OutTransform = Obj("CottonOut", -8.5f, -6f, 0).transform;
			cotton.InAudioClip = Art.Sound("CottonIn");
			cotton.PickAudioClips = new[] { Art.Sound("CottonPick1", 0.3f), Art.Sound("CottonPick2", 0.3f) };
			cotton.CorrectAudioClip = Art.Sound("CottonCorrect");
			cotton.FinishAudioClip = Art.Sound("CottonFinish");
			cotton.BrushAudioClip = Art.Sound("CottonBrush", 1f);
			cotton.inAudioDelay = 2f;
			cotton.firstTargetColor = new Color(0.8f, 0.7f, 0.5f);
			cotton.secondTargetColor = new Color(0.5f, 0.4f, 0.3f);

			var flask = DripFlask("Flask", -8.5f, 3.5f, -5f, Drop(prefabs));
			flask.gameObject.SetActive(false);

			var patchGo = Obj("Patch", 8.5f, -3f, 0);
			patchGo.AddComponent<MeshRenderer>();
			Art.Source(patchGo);
			var patch = Parts.DragDrop(patchGo, "Patch");
			patch.InTransform = Obj("PatchIn", 5f, -3f, 0).transform;
			patch.MoveToTransform = woundGo.transform;
			patchGo.SetActive(false);

			var patchLook = Obj("PatchAnim", 0, 1.5f, 0.5f);
			var patchAnim = Art.Sprite(patchLook, Art.Frames("Patch", 8));
			patchLook.SetActive(false);

			var go = Obj("Heal_Cat", 0, 0, 0);
			Art.Source(go, Art.Sound("CatAngry", 1f));
			var cat = go.AddComponent<Heal_Cat>();
			cat.cottonPiece = cotton;
			cat.flask = flask;
			cat.wound = wound;
			cat.patch = patch;
			cat.patchAnim = patchAnim;
			cat.EyeAnim = eyeAnim;
			cat.WhiskersAnim = whiskersAnim;
			cat.CarHorn = Art.Sound("CarHorn", 1f);
			cat.carHornDelay = 0.5f;
		}

		static SpriteAnimsHelper.SpriteAnimation[] CatFaces()
		{
			return new[] {
				Art.Frames("Blink", 3), Art.Frames("Angry0", 6), Art.Frames("Angry1", 6), Art.Frames("Angry2", 6, 12f, true),
				Art.Frames("Happy0", 6), Art.Frames("Happy1", 6, 12f, true) };
		}

		/// <summary>
		/// Canary: the ice bag (DragDropObject) comes in at the bottom right and goes onto the bump on the head; the bump
		/// shrinks, the bag leaves and the plaster (ScrubObject_SpriteAnim) flies onto the bump, rubbed on by any stroke.
		/// </summary>
		public static void Heal_Kanarie()
		{
			GuiController();
			MainCamera();

			var body = Look("KanarieBody", 0, 0, 3);
			var sway = Parts.Anim(body, Art.Clip("BodySway", 2f), Art.Clip("BodyStill", 1f));
			sway.clip.wrapMode = WrapMode.Loop;
			sway.playAutomatically = true;

			var bump = Look("Bula", 0.5f, 2.4f, 1);
			var bulaAnim = Parts.Anim(bump, Art.Clip("BulaShrink", 1.5f));
			var prick = Look("Prick", 0.5f, 3.2f, 1);
			var prickAnim = Parts.Anim(prick, Art.Clip("Prick", 1f));

			var dizzy = Look("DizzyEyes", 0, 1.5f, 2);
			var eyes = Obj("Eyes", 0, 1.5f, 2);
			var eyesAnim = Art.Sprite(eyes, Art.Frames("Icebag", 6), Art.Frames("Blink", 3), Art.Frames("LookUp", 4),
				Art.Frames("BlinkLookUp", 3), Art.Frames("Finish", 6));
			eyes.SetActive(false);
			var mouth = Obj("Mouth", 0, 0.8f, 2);
			var mouthAnim = Art.Sprite(mouth, Art.Frames("Dizzy", 4, 12f, true), Art.Frames("Icebag", 6), Art.Frames("LookUp", 4),
				Art.Frames("Finish", 6));

			var bagGo = Obj("IceBag", 8.5f, -3f, 0);
			bagGo.AddComponent<MeshRenderer>();
			Art.Source(bagGo);
			var bag = Parts.DragDrop(bagGo, "IceBag");
			bag.InTransform = Obj("IceBagIn", 4.5f, -3f, 0).transform;
			bag.OutTransform = Obj("IceBagOut", 8.5f, 4f, 0).transform;
			bag.MoveToTransform = Obj("IceBagGoal", 0.5f, 2.6f, 0).transform;

			var bandAidGo = Obj("BandAid", 0.5f, 2.4f, 0);
			Art.Source(bandAidGo);
			var scrub = Art.Source(Obj("BandAidScrub", 0, 0, 0, bandAidGo.transform), Art.Sound("BandAidScrub", 1f));
			scrub.loop = true;
			scrub.playOnAwake = true;
			scrub.volume = 0;
			var bandAidLook = Obj("BandAidLook", 0, 0, 0, bandAidGo.transform);
			Art.Sprite(bandAidLook, Art.Frames("Start", 6), Art.Frames("Full", 12));
			var bandAid = bandAidGo.AddComponent<ScrubObject_SpriteAnim>();
			bandAid.ScrubSource = scrub;
			bandAid.InObject = Look("BandAidIn", 8.5f, 4f, 0).transform;
			bandAid.InTransform = Obj("BandAidInPos", 0.5f, 2.4f, 0).transform;
			bandAid.InAudioClip = Art.Sound("BandAidIn");
			bandAid.PickAudioClips = new[] { Art.Sound("BandAidPick", 0.3f) };
			bandAid.FinishAudioClip = Art.Sound("BandAidFinish");
			bandAid.CancelAudioClip = Art.Sound("BandAidCancel", 0.3f);
			bandAid.scrubMultiplier = 0.06f;
			bandAidGo.SetActive(false);

			var go = Obj("Heal_Kanarie", 0, 0, 0);
			Art.Source(go, Art.Sound("KanarieChirp", 1f));
			var kanarie = go.AddComponent<Heal_Kanarie>();
			kanarie.IceBag = bag;
			kanarie.BandAid = bandAid;
			kanarie.EyesAnim = eyesAnim;
			kanarie.MouthAnim = mouthAnim;
			kanarie.DizzyEyes = dizzy;
			kanarie.BodySwayAnim = sway;
			kanarie.BulaAnim = bulaAnim;
			kanarie.PrickAnim = prickAnim;
		}

		/// <summary>
		/// Frog: the CreamTube comes in at the top right; a tap squeezes out a FrogCream, rubbed over the row of three
		/// FrogSpots on the belly. A cream runs out before all spots are done; then the tube comes back for another.
		/// </summary>
		public static void Heal_Grodilainen()
		{
			GuiController();
			MainCamera();
			var prefabs = Prefabs();

			Look("Frog", 0, 0, 3);
			for (int i = 0; i < 3; i++)
			{
				var spotGo = Obj("FrogSpot" + i, -3f + 3f * i, -1f, 1);
				spotGo.AddComponent<MeshRenderer>();
				Parts.Anim(spotGo, Art.Clip("SpotFade", 0.5f));
				Art.Source(spotGo, Art.Sound("SpotGone", 0.3f));
				var spot = spotGo.AddComponent<FrogSpot>();
				spot.POWERRR = 300f;
				spot.radius = 1f;
			}

			var creamGo = Obj("FrogCream", 0, 0, 0, prefabs);
			creamGo.AddComponent<MeshRenderer>();
			var main = Art.Source(creamGo);
			var brush = Art.Source(Obj("CreamBrush", 0, 0, 0, creamGo.transform), Art.Sound("CreamBrush", 1f));
			brush.loop = true;
			brush.volume = 0;
			Obj("CreamParticles", 0, 0, -0.5f, creamGo.transform).AddComponent<ParticleSystem>().emissionRate = 20f;
			var cream = creamGo.AddComponent<FrogCream>();
			cream.MainAudioSource = main;
			cream.BrushAudioSource = brush;
			cream.InAudioClip = Art.Sound("CreamIn");
			cream.PickAudioClip = Art.Sound("CreamPick", 0.3f);
			cream.FinishAudioClip = Art.Sound("CreamFinish");
			cream.Power = 800f;

			var tubeGo = Obj("CreamTube", 9f, 3f, 0);
			tubeGo.AddComponent<MeshFilter>().sharedMesh = Parts.Quad("Tube");
			tubeGo.AddComponent<MeshRenderer>();
			Parts.Anim(tubeGo, Art.Clip("TubeSqueeze", 0.5f));
			tubeGo.AddComponent<BoxCollider2D>().size = new Vector2(2f, 1f);
			Art.Source(tubeGo);
			var tube = tubeGo.AddComponent<CreamTube>();
			tube.OutTransform = Obj("TubeOut", 9f, 3f, 0).transform;
			tube.InAudioClip = Art.Sound("TubeIn");
			tube.PickAudioClip = Art.Sound("TubeSqueeze", 0.3f);
			tube.OutAudioClip = Art.Sound("TubeOut");
			tube.CreamObj = creamGo;
			tube.SqueezedMesh = Parts.Quad("TubeSqueezed");
			tube.CreamSpawnPos = Obj("CreamSpawn", -1f, -0.3f, 0, tubeGo.transform).transform;
			tube.CreamGoTo = Obj("CreamGoTo", 5f, -1f, 0).transform;

			var stomach = Look("Stomach", 0, -2f, 2);
			Parts.Anim(stomach, Art.Clip("StomachRumble", 1f)).playAutomatically = true;
			stomach.SetActive(false);
			var eyes = Look("FrogEyes", 0, 2f, 2);
			var eyesAnim = Parts.Anim(eyes, Art.Clip("BlinkOpen", 0.3f), Art.Clip("BlinkSatisfaction", 0.3f),
				Art.Clip("BlinkOpenTOBlinkSatisfaction", 0.4f), Art.Clip("BlinkSatisfactionTOBlinkOpen", 0.4f));
			var mouth = Obj("FrogMouth", 0, 1f, 2);
			var mouthAnim = Art.Sprite(mouth, Art.Frames("Annoyed", 6), Art.Frames("Happy", 4, 12f, true),
				Art.Frames("HappyToAnnoyed", 4), Art.Frames("VeryHappy", 8));

			var go = Obj("Heal_Grodilainen", 0, 0, 0);
			Art.Source(go);
			var frog = go.AddComponent<Heal_Grodilainen>();
			frog.mouthAnim = mouthAnim;
			frog.stomachAnim = stomach.animation;
			frog.eyesAnim = eyesAnim;
			frog.croakFinal = Art.Sound("CroakFinal", 1f);
			frog.croakSmall = Art.Sound("CroakSmall", 0.5f);
		}

		/// <summary>Rabbit: three patches (Bone) come in along the bottom; each goes onto its broken spot on the rabbit.</summary>
		public static void Heal_Kanin()
		{
			GuiController();
			MainCamera();

			var rabbit = Look("kanin", 0, 0.5f, 3);
			var idle = Parts.Anim(rabbit, Art.Clip("kaninMinigameIdle", 2f), Art.Clip("kaninMinigameInteract", 0.8f));
			idle.clip.wrapMode = WrapMode.Loop;
			idle.playAutomatically = true;

			var places = new[] { new Vector2(-2f, 1f), new Vector2(0f, 2.5f), new Vector2(2f, 0f) };
			for (int i = 0; i < places.Length; i++)
			{
				var broken = Look("Broken" + i, places[i].x, places[i].y, 1);
				var place = Obj("PatchPlace" + i, places[i].x, places[i].y, 0);
				var bone = Parts.Bone("Patch" + i, -4f + 4f * i, -3.5f, place.transform);
				bone.brokenBone = broken;
			}

			var leftEye = Art.Sprite(Obj("LeftEye", -0.7f, 2f, 2), RabbitFaces());
			var rightEye = Art.Sprite(Obj("RightEye", 0.7f, 2f, 2), RabbitFaces());
			var mouth = Art.Sprite(Obj("Mouth", 0, 1.2f, 2), RabbitFaces());
			var ufo = Art.Sprite(Obj("Ufo", -4.5f, 3.5f, 2), Art.Frames("Ufo", 18));

			var go = Obj("Heal_Kanin", 0, 0, 0);
			Art.Source(go);
			var kanin = go.AddComponent<Heal_Kanin>();
			kanin.MouthAnim = mouth;
			kanin.LeftEyeAnim = leftEye;
			kanin.RightEyeAnim = rightEye;
			kanin.UfoAnim = ufo;
			kanin.UfoSound = Art.Sound("Ufo", 1.5f);
			kanin.HappySound = Art.Sound("KaninHappy", 1f);
		}

		static SpriteAnimsHelper.SpriteAnimation[] RabbitFaces()
		{
			return new[] {
				Art.Frames("Blink", 3), Art.Frames("Sniff", 6), Art.Frames("Happy", 6), Art.Frames("HappyToIdle", 4),
				Art.Frames("VeryHappy", 8) };
		}

		/// <summary>
		/// Dove: two splints (Bone) come in along the bottom and go onto the wing; the wing moves, then the bandage
		/// (ScrubObject_LegacyAnimations) flies onto it and any stroke winds it on, three steps.
		/// </summary>
		public static void Heal_Duva()
		{
			GuiController();
			MainCamera();

			var body = Look("DuvaBody", -1f, 0, 3);
			var finish = Parts.Anim(body, Art.Clip("DuvaHappy", 1.5f));
			var wing = Look("Wing", 1.5f, 1f, 2);
			var wingAnim = Parts.Anim(wing, Art.Clip("WingMove", 2f));

			var places = new[] { new Vector2(0.5f, 1.5f), new Vector2(2.5f, 0.5f) };
			for (int i = 0; i < places.Length; i++)
			{
				var broken = Look("BrokenBone" + i, places[i].x, places[i].y, 1);
				var place = Obj("SplintPlace" + i, places[i].x, places[i].y, 0, wing.transform);
				place.transform.position = new Vector3(places[i].x, places[i].y, 0);
				var bone = Parts.Bone("Splint" + i, -3f + 6f * i, -3.5f, place.transform);
				bone.brokenBone = broken;
			}

			var bandageGo = Obj("Bandage", 1.5f, 1f, 0);
			Art.Source(bandageGo);
			var scrub = Art.Source(Obj("BandageScrub", 0, 0, 0, bandageGo.transform), Art.Sound("BandageScrub", 1f));
			scrub.loop = true;
			scrub.playOnAwake = true;
			scrub.volume = 0;
			var steps = new Animation[3];
			var done = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				var step = Look("BandageStep" + i, 0, 0, -0.1f * i, bandageGo.transform);
				steps[i] = Parts.Anim(step, Art.Clip("Take 001", 1f));
				step.SetActive(i == 0);
				done[i] = Look("BandageDone" + i, 0, 0, -0.1f * i, bandageGo.transform);
				done[i].SetActive(false);
			}
			var bandage = bandageGo.AddComponent<ScrubObject_LegacyAnimations>();
			bandage.AnimationSteps = steps;
			bandage.StaticSteps = done;
			bandage.ScrubSource = scrub;
			bandage.InObject = Look("BandageRoll", 8.5f, -4f, 0).transform;
			bandage.InTransform = Obj("BandageIn", 1.5f, 1f, 0).transform;
			bandage.InAudioClip = Art.Sound("BandageIn");
			bandage.PickAudioClips = new[] { Art.Sound("BandagePick", 0.3f) };
			bandage.FinishAudioClip = Art.Sound("BandageFinish");
			bandage.CancelAudioClip = Art.Sound("BandageCancel", 0.3f);
			bandage.scrubMultiplier = 0.015f;
			bandageGo.SetActive(false);

			var go = Obj("Heal_Duva", 0, 0, 0);
			Art.Source(go);
			var duva = go.AddComponent<Heal_Duva>();
			duva.crackBones = Art.Sound("CrackBones", 0.5f);
			duva.wingMove = Art.Sound("WingMove", 0.5f);
			duva.Bandage = bandage;
			duva.WingAnim = wingAnim;
			duva.WingFinishAnim = finish;
		}

		/// <summary>
		/// Spider: four tired eyes (Eye) in a row on the SpiderHead; the FlaskNew comes in at the top left, held over an
		/// eye it drips Drops on it; the irises follow the held flask. Released with every eye healed, the flask leaves.
		/// </summary>
		public static void Heal_Spider()
		{
			GuiController();
			MainCamera();
			var prefabs = Prefabs();

			var head = Look("SpiderHead", 0, 0.5f, 3);
			var headAnim = Parts.Anim(head, Art.Clip("spindelMinigameIdle", 2f), Art.Clip("spindelMinigameInteract", 0.6f));
			headAnim.clip.wrapMode = WrapMode.Loop;
			headAnim.playAutomatically = true;

			var irisMesh = Parts.Quad("Iris");   // one mesh asset for every iris
			for (int i = 0; i < 4; i++)
			{
				var eyeGo = Obj("Eye" + i, -2.4f + 1.6f * i, 0.5f, 2);
				eyeGo.AddComponent<CircleCollider2D>().radius = 0.5f;
				Parts.Anim(eyeGo, Art.Clip("OpenToTired", 0.5f), Art.Clip("TiredBlink", 0.3f), Art.Clip("TiredToOpen", 0.5f),
					Art.Clip("OpenBlink", 0.3f), Art.Clip("Close", 0.4f), Art.Clip("Open", 0.4f));
				var iris = Obj("Iris" + i, 0, 0, -0.1f, eyeGo.transform);
				iris.AddComponent<MeshFilter>().sharedMesh = irisMesh;
				iris.AddComponent<MeshRenderer>();
				var eye = eyeGo.AddComponent<Eye>();
				eye.NotHealedColor = new Color(0.7f, 0.3f, 0.3f);
			}

			DripFlask("Flask", -8.5f, 3.5f, -5f, Drop(prefabs));

			var go = Obj("Heal_Spider", 0, 0, 0);
			Art.Source(go, Art.Sound("SpiderHappy", 1f));
			go.AddComponent<Heal_Spider>();
		}

		/// <summary>A FlaskNew that slides in from (x, y) to (inX, y) and drips `drop` while held; it leaves upwards.</summary>
		static FlaskNew DripFlask(string name, float x, float y, float inX, GameObject drop)
		{
			var go = Obj(name, x, y, 0);
			go.AddComponent<MeshFilter>().sharedMesh = Parts.Quad(name);
			go.AddComponent<MeshRenderer>();
			var liquid = Obj(name + "Liquid", 0, 0, -0.1f, go.transform);
			Art.Sprite(liquid, Art.Frames("Idle", 4, 12f, true), Art.Frames("Squeeze", 4, 12f, true));
			var flask = go.AddComponent<FlaskNew>();
			flask.InTransform = Obj(name + "In", inX, y, 0).transform;
			flask.OutTransform = Obj(name + "Out", inX, 7f, 0).transform;
			flask.spawnDropsTransform = Obj(name + "Spout", 0, -0.8f, 0, go.transform).transform;
			flask.DropPrefab = drop;
			flask.MainAudioSource = Art.Source(go);
			flask.DripAudioSource = Art.Source(Obj(name + "Drip", 0, 0, 0, go.transform), Art.Sound("Drip", 0.2f));
			flask.InAudioClip = Art.Sound("FlaskIn");
			flask.PickAudioClips = new[] { Art.Sound("FlaskPick", 0.3f) };
			flask.CorrectAudioClip = Art.Sound("FlaskCorrect");
			flask.FinishAudioClip = Art.Sound("FlaskFinish");
			flask.CancelAudioClip = Art.Sound("FlaskCancel", 0.3f);
			return flask;
		}

		/// <summary>The drop template (under `prefabs`): a small falling body whose look splats when it hits something.</summary>
		static GameObject Drop(Transform prefabs)
		{
			var go = Obj("Drop", 0, 0, 0, prefabs);
			go.AddComponent<Rigidbody2D>();
			go.AddComponent<CircleCollider2D>().radius = 0.15f;
			var look = Obj("DropLook", 0, 0, 0, go.transform);
			Art.Sprite(look, Art.Frames("Drop", 2, 12f, true), Art.Frames("Splat", 6));
			Art.Source(look, Art.Sound("Splat1", 0.3f));
			var drop = go.AddComponent<Drop>();
			drop.dropSounds = new[] { Art.Sound("Splat1", 0.3f), Art.Sound("Splat2", 0.3f) };
			drop.lastDropSound = Art.Sound("SplatLast", 0.5f);
			return go;
		}

		/// <summary>
		/// Dog: hairs spread over the screen, fleas (Bug) hop about; each caught one dropped into the jar (Burken, bottom
		/// right, a GUI element) counts. Two fleas open the first wave; the foot scratches in each next wave, its clip's
		/// events laughing (BugsLaugh), scratching (Scratch) and spawning the wave's fleas (SpawnBugs).
		/// </summary>
		public static void Heal_Dog()
		{
			GuiController();
			MainCamera();
			var prefabs = Prefabs();

			var dog = Look("Dog", 0, 0, 5);
			dog.AddComponent<JunkBetweenTeeth>();

			var bugGo = Obj("Bug", 0, 0, 0, prefabs);
			Art.Source(bugGo);
			Art.Sprite(Obj("BugLook", 0, 0, 0, bugGo.transform), Art.Frames("Idle", 4, 12f, true), Art.Frames("Walk", 4, 12f, true),
				Art.Frames("Jump", 6), Art.Frames("Struggle", 4, 12f, true));
			var bug = bugGo.AddComponent<Bug>();
			bug.sizeToHit = 1f;
			bug.JumpSounds = new[] { Art.Sound("BugJump1", 0.3f), Art.Sound("BugJump2", 0.3f) };
			bug.JarSounds = new[] { Art.Sound("BugJar", 0.6f) };
			bug.CatchSounds = new[] { Art.Sound("BugCatch1", 0.3f), Art.Sound("BugCatch2", 0.3f) };

			var foot = Look("Foot", 0, 0, 1, prefabs);
			foot.transform.position = new Vector3(4.5f, 2.5f, 1f);
			Parts.Anim(foot, Art.Clip("hundFootScratch", 2f,
				Art.Event(0.2f, "BugsLaugh"), Art.Event(0.5f, "Scratch"), Art.Event(1.0f, "SpawnBugs"), Art.Event(1.4f, "Scratch")));
			Art.Source(foot, Art.Sound("Scratch", 0.4f));
			var footEvents = foot.AddComponent<FootAnimEvents>();
			footEvents.SpawnBugsPos = Obj("FootSpawn", -0.5f, -1f, -1f, foot.transform).transform;

			var jar = Obj("Burken", 0, 0, 2, GuiRoot());
			jar.AddComponent<MeshRenderer>();
			jar.AddComponent<BoxCollider>().size = new Vector3(2.4f, 2.4f, 1f);
			Art.Source(jar);
			Parts.Anim(jar, Art.Clip("hundBucketOpen", 0.5f, Art.Event(0.02f, "OpenSound")), Art.Clip("hundBucketShake", 0.5f),
				Art.Clip("hundBucketFinish", 1f));
			var sticker = Look("Sticker", 0, 0, -0.1f, jar.transform);
			Parts.Anim(sticker, Art.Clip("StickerOn", 1f)).playAutomatically = true;
			sticker.SetActive(false);
			var burken = jar.AddComponent<Burken>();
			burken.VerticalAlignment = GUI_Element.ScreenVerticalAlignment.Bottom;
			burken.HorizontalAlignment = GUI_Element.ScreenHorizontalAlignment.Right;
			burken.Offset = new Vector3(20, 20, 0);
			burken.BugEnterPos = Obj("BugEnter", 0, 1f, 0, jar.transform).transform;
			burken.StickerAnim = sticker.animation;
			burken.FinishAnimName = "hundBucketFinish";
			burken.OpenClip = Art.Sound("JarOpen", 0.4f);

			var go = Obj("Heal_Dog", 0, 0, 0);
			Art.Source(go);
			var heal = go.AddComponent<Heal_Dog>();
			heal.BugPrefabs = new[] { bugGo };
			heal.MaxBugsPerScratch = 2;
			heal.HairMat = new Material(Shader.Find("Unlit/Transparent"));
			heal.HairMeshes = new[] { Parts.Quad("Hair1"), Parts.Quad("Hair2") };
			heal.Waves = 3;
			heal.Hairs = 12;
			heal.FootPrefab = foot;
			heal.burken = burken;
			heal.fleaShouts = new[] { Art.Sound("FleaLaugh1", 0.8f), Art.Sound("FleaLaugh2", 0.8f) };
			heal.HairSize = new Vector2(1f, 1f);
			heal.InitialSpawnPos = Obj("InitialSpawn", 0, 1f, 0).transform;
		}

		/// <summary>
		/// Turtle: the turtle (a body) stands on the floor; each of its two legs is a GrabJoint that pulls the turtle on
		/// a spring toward the finger. Dangled by a leg it hangs on its back; lowered still and low, it flips over.
		/// </summary>
		public static void Heal_Turtle()
		{
			GuiController();
			MainCamera();

			var floor = Obj("Floor", 0, -4.5f, 0);
			floor.AddComponent<BoxCollider>().size = new Vector3(16f, 1f, 4f);
			var wallL = Obj("WallLeft", -7.2f, 0, 0);
			wallL.AddComponent<BoxCollider>().size = new Vector3(1f, 12f, 4f);
			var wallR = Obj("WallRight", 7.2f, 0, 0);
			wallR.AddComponent<BoxCollider>().size = new Vector3(1f, 12f, 4f);

			var turtleGo = Obj("Turtle", 0, -3.2f, 0);
			turtleGo.AddComponent<BoxCollider>().size = new Vector3(3f, 1.6f, 1f);
			var body = turtleGo.AddComponent<Rigidbody>();
			body.drag = 1f;
			Art.Source(turtleGo);
			var shell = Look("Shell", 0, 0.2f, -0.1f, turtleGo.transform);
			Parts.Anim(shell, Art.Clip("Bounche", 0.6f), Art.Clip("ShellTurn", 1f));
			Art.Sprite(Obj("TurtleFace", 1.6f, 0.1f, -0.2f, turtleGo.transform), Art.Frames("Idle0", 8), Art.Frames("Idle1", 8),
				Art.Frames("Idle2", 8), Art.Frames("PickUp", 4), Art.Frames("Happy", 6, 12f, true), Art.Frames("HappyTurnAround", 8));
			var heal = turtleGo.AddComponent<Heal_Turtle>();
			heal.SpeedClips = new[] { Art.Sound("Whoosh1", 0.5f), Art.Sound("Whoosh2", 0.5f) };
			heal.ThumpClips = new[] { Art.Sound("Thump", 0.3f) };
			heal.DoneClip = Art.Sound("TurtleDone", 1f);
			heal.JumpClip = Art.Sound("TurtleJump", 0.5f);
			heal.FailClip = new[] { Art.Sound("TurtleFail", 0.6f) };
			heal.OtherAudio = Art.Source(Obj("TurtleOther", 0, 0, 0, turtleGo.transform));
			heal.angSpeedThreshold = 4f;
			heal.linearSpeedThreshold = 9f;
			heal.speedTForFailSound = 4f;

			var pickSounds = new[] { Art.Sound("LegPick", 0.3f) };
			var legs = new[] { -1.1f, 1.1f };
			for (int i = 0; i < legs.Length; i++)
			{
				string leg = i == 0 ? "BackLeg" : "FrontLeg";
				var root = Obj(leg + "Root", legs[i], -0.6f, -0.1f, turtleGo.transform);
				var end = Look(leg + "Foot", 0, -0.5f, 0, root.transform);
				var anim = Obj(leg + "Anim", legs[i], -1.1f, -0.1f, turtleGo.transform);
				var grabPos = Obj(leg + "GrabPos", legs[i], -1.1f, -0.1f, turtleGo.transform);

				var grabGo = Obj(leg, legs[i], -4.3f, -0.1f);
				var joint = grabGo.AddComponent<SpringJoint>();
				joint.spring = 40f;
				joint.damper = 4f;
				grabGo.GetComponent<Rigidbody>().isKinematic = true;
				Art.Source(grabGo);
				var grab = grabGo.AddComponent<GrabJoint>();
				grab.grabPos = grabPos.transform;
				grab.turtle = body;
				var f = new GrabJoint.Foot();
				f.EndTransform = end.transform;
				f.RootTransform = root.transform;
				f.FootAnim = anim.transform;
				grab.MyFeetObjects = new[] { f };
				grab.PickSounds = pickSounds;
			}
		}

		/// <summary>An object with a blank look (MeshRenderer).</summary>
		static GameObject Look(string name, float x, float y, float z = 0f, Transform parent = null)
		{
			var go = Obj(name, x, y, z, parent);
			go.AddComponent<MeshRenderer>();
			return go;
		}
	}

	/// <summary>Small parts the first eight minigames share.</summary>
	static class Parts
	{
		/// <summary>Art.Anim that does not start its default clip by itself (the scripts start them).</summary>
		public static Animation Anim(GameObject go, params AnimationClip[] clips)
		{
			var anim = Art.Anim(go, clips);
			anim.playAutomatically = false;
			return anim;
		}

		/// <summary>A blank quad mesh with vertex colours.</summary>
		public static Mesh Quad(string name)
		{
			var mesh = new Mesh();
			mesh.name = name;
			mesh.vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0), new Vector3(0.5f, -0.5f, 0) };
			mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
			mesh.colors = new[] { Color.white, Color.white, Color.white, Color.white };
			return mesh;
		}

		/// <summary>A DragDropObject with its sounds, the sprite and clip names left empty (as unset in Unity's inspector).</summary>
		public static DragDropObject DragDrop(GameObject go, string sounds)
		{
			var d = go.AddComponent<DragDropObject>();
			d.IdleSpriteAnim = d.PickSpriteAnim = d.CorrectSpriteAnim = "";
			d.StartAnimClip = d.FinishAnimClip = "";
			d.InAudioClip = Art.Sound(sounds + "In");
			d.PickAudioClips = new[] { Art.Sound(sounds + "Pick", 0.3f) };
			d.CorrectAudioClip = Art.Sound(sounds + "Correct");
			d.FinishAudioClip = Art.Sound(sounds + "Finish");
			d.CancelAudioClip = Art.Sound(sounds + "Cancel", 0.3f);
			return d;
		}

		/// <summary>A Bone piece that slides in from below the screen to (x, y) and goes onto `place`.</summary>
		public static Bone Bone(string name, float x, float y, Transform place)
		{
			var go = Scenes.Obj(name, x, -6.5f, 0);
			go.AddComponent<MeshRenderer>();
			Art.Source(go);
			var bone = go.AddComponent<global::Bone>();
			bone.MoveToTransform = place;
			bone.InTransform = Scenes.Obj(name + "In", x, y, 0).transform;
			bone.PickAudioClips = new[] { Art.Sound(name + "Pick", 0.3f) };
			bone.CorrectAudioClip = Art.Sound(name + "Correct");
			bone.FinishAudioClip = Art.Sound(name + "Finish");
			bone.CancelAudioClip = Art.Sound(name + "Cancel", 0.3f);
			return bone;
		}
	}
}
