using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Each minigame played through its example scene with touches until the Stars switch lands in _Feeding.</summary>
	public class MinigameJobs : World
	{
		/// <summary>Waits (at most `seconds`) until _Feeding is loaded, which must come behind the Stars curtain.</summary>
		void EndsInFeeding(float seconds)
		{
			for (float t = 0; t < seconds && Application.loadedLevelName != "_Feeding"; t += 0.1f)
				Player.Wait(0.1f);
			Assert.True(Saw("anim StarGardin(Clone) Close"));
			Assert.Equal("_Feeding", Application.loadedLevelName);
		}

		/// <summary>Drags the object named `name`, from where it is now, to screen point `to`.</summary>
		static void DragTo(string name, Vector3 to, float seconds = 1f)
		{
			var p = Player.Where(name);
			Player.Drag(p.x, p.y, to.x, to.y, seconds);
		}

		/// <summary>Three strokes to and fro along the bottom of the screen.</summary>
		static void Rub()
		{
			for (int i = 0; i < 3; i++)
				Player.Drag(i == 1 ? 800 : 200, 200, i == 1 ? 200 : 800, 200, 1f);
		}

		int Count(string prefix) { return Reports.Count(r => r.StartsWith(prefix)); }

		[Fact]
		public void Job07_Cat()
		{
			Player.Load("Heal_Cat");
			Player.Wait(3.6f);
			var cotton = Player.Where("Cotton");
			Player.Drag(cotton.x, cotton.y, 900, cotton.y, 1.5f);   // along the row of dirt spots and back
			Player.Drag(900, cotton.y, cotton.x, cotton.y, 1.5f);
			for (int i = 0; i < 3; i++)
				Assert.Null(GameObject.Find("Dirt" + i));   // wiped clean and gone
			Player.Wait(4f);
			var drop = GameObject.Find("Flask").GetComponent<FlaskNew>().DropPrefab;
			Object.DestroyImmediate(drop.GetComponentsInChildren<AudioSource>(true)[0]);   // drops that splat without a sound
			var flask = Player.Where("Flask");
			var wound = Player.Where("Wound");
			Player.Down(0, flask.x, flask.y);
			Player.Move(0, wound.x, flask.y);   // held above the wound it drips on it
			Player.Wait(2.5f);
			Player.Up(0);
			Assert.Equal(4, GameObject.Find("Wound").GetComponent<SpriteAnimsHelper>().GetCurrentFrame());   // healed: last frame
			Assert.False(SawStart("error"));
			Player.Wait(2.5f);
			DragTo("Patch", wound);
			EndsInFeeding(5f);
		}

		[Fact]
		public void Job08_Canary()
		{
			Player.Load("Heal_Kanarie");
			Player.Wait(1.6f);
			var bag = GameObject.Find("IceBag").GetComponent<DragDropObject>();
			bag.shouldSnap = true;
			bag.followSpeed = 50f;   // right under the finger each frame
			var at = Player.Where("IceBag");
			var goal = Player.Where("IceBagGoal");
			Player.Down(0, at.x, at.y);
			Host.TouchMove(0, goal.x, goal.y);   // the last move comes with the release: it snaps there
			Player.Up(0);
			Player.Wait(6f);
			Assert.Equal(1, Count("sound IceBagCorrect"));
			Assert.Equal(1, Count("anim Bula BulaShrink"));
			Player.Drag(200, 200, 800, 200, 1f);
			Player.Drag(800, 200, 200, 200, 1f);
			Assert.Equal(4, GameObject.Find("Eyes").GetComponent<SpriteAnimsHelper>().GetLengthFrames());   // halfway: LookUp
			Player.Drag(200, 200, 800, 200, 1f);
			EndsInFeeding(5f);
		}

		[Fact]
		public void Job09_Frog()
		{
			Player.Load("Heal_Grodilainen");
			Player.Wait(2.2f);
			var tube = Player.Where("CreamTube");
			Player.Tap(tube.x, tube.y);
			Player.Wait(0.7f);
			var cream = Player.Where("FrogCream(Clone)");
			Player.Drag(cream.x, cream.y, 100, cream.y, 2f);
			Player.Drag(116, cream.y, 896, cream.y, 2f);   // the cream runs out: the tube comes back
			Player.Wait(2.2f);
			GameObject.Find("FrogSpot1").GetComponent<FrogSpot>().ModPower(-1000f);   // worn off, still fading as the next cream comes
			Player.Tap(tube.x, tube.y);
			Player.Wait(0.7f);
			DragTo("FrogCream(Clone)", new Vector3(100, cream.y), 2f);
			for (int i = 0; i < 3; i++)
				Assert.True(Saw("anim FrogSpot" + i + " SpotFade"));
			EndsInFeeding(4f);
		}

		[Fact]
		public void Job10_Rabbit()
		{
			Player.Load("Heal_Kanin");
			Player.Wait(1.6f);
			for (int i = 0; i < 3; i++)
				DragTo("Patch" + i, Player.Where("PatchPlace" + i));
			EndsInFeeding(8f);
			Assert.Equal(3, Reports.Count(r => r.StartsWith("sound Patch") && r.EndsWith("Correct")));
		}

		[Fact]
		public void Job11_Dove()
		{
			Player.Load("Heal_Duva");
			Player.Wait(1.6f);
			for (int i = 0; i < 2; i++)
				DragTo("Splint" + i, Player.Where("SplintPlace" + i));
			Player.Wait(3.5f);
			Assert.True(Saw("anim Wing WingMove"));
			Rub();
			Assert.True(Saw("sound BandageFinish"));
			EndsInFeeding(5f);
		}

		[Fact]
		public void Job12_Spider()
		{
			Player.Load("Heal_Spider");
			Player.Wait(3.6f);
			var flask = Player.Where("Flask");
			var iris = GameObject.Find("Iris0").transform;
			float restX = iris.position.x;
			Player.Down(0, flask.x, flask.y);
			for (int i = 0; i < 4; i++)
			{
				Player.Move(0, Player.Where("Eye" + i).x, flask.y);
				Player.Wait(1f);
				if (i == 0) Assert.True(iris.position.x < restX);   // looks to the flask at its left
				if (i == 0) Assert.Equal(GameObject.Find("Eye1").GetComponent<Eye>().NotHealedColor,
					GameObject.Find("Iris1").GetComponent<MeshFilter>().sharedMesh.colors[0]);   // only the healed eye darkens
			}
			for (int i = 0; i < 4; i++)
				Assert.Null(GameObject.Find("Eye" + i).GetComponent<Collider2D>());   // hit: healed
			Player.Up(0);
			EndsInFeeding(5f);
		}

		[Fact]
		public void Job13_Dog()
		{
			Player.Load("Heal_Dog");
			Player.Wait(4f);
			var hairs = GameObject.Find("HairMeshHolder").GetComponent<MeshFilter>().sharedMesh.vertices;
			Assert.DoesNotContain(Vector3.zero, hairs);   // every hair found its own place
			var jar = Player.Where("Burken");
			for (int i = 0; i < 60 && Application.loadedLevelName == "Heal_Dog"; i++)
			{
				if (GameObject.Find("Bug(Clone)") != null)
					DragTo("Bug(Clone)", jar);   // fleas hop: found right before each drag
				Player.Wait(0.5f);
			}
			EndsInFeeding(6f);
			Assert.Equal(2, Count("anim Foot(Clone) hundFootScratch"));   // waves 2 and 3
			Assert.Equal(5, Count("sound BugJar"));   // every flea of the three waves
		}

		[Fact]
		public void Job14_Turtle()
		{
			Player.Load("Heal_Turtle");
			Player.Wait(1f);
			var leg = Player.Where("FrontLeg");
			Player.Down(0, leg.x, leg.y);
			Player.Move(0, leg.x, 500);   // dangles from the leg
			Player.Wait(2f);
			Player.Move(0, 330, 230);   // laid over on its back, still and low
			Player.Wait(3f);
			Player.Up(0);
			Assert.True(Saw("anim Shell Bounche"));   // flipped over
			EndsInFeeding(3f);
		}

		[Fact]
		public void Job15_Budgie()
		{
			Player.Load("Heal_Undulat");
			Player.Wait(0.5f);
			var gum = Player.Where("TuggummiGrabSpot");
			for (int i = 0; i < 5; i++)
			{
				Player.Drag(gum.x, gum.y, gum.x, 100, 0.5f);
				Player.Wait(0.3f);
			}
			EndsInFeeding(5f);
			for (int n = 1; n <= 5; n++)
				Assert.True(Saw("sound Chirp" + n));   // one chirp for each pull
		}

		[Fact]
		public void Job16_Worm()
		{
			Player.Load("Heal_Worm");
			Player.Wait(0.5f);
			Player.Drag(512, 200, 512, 400, 0.5f);   // the tail toward the middle
			Player.Wait(0.7f);
			Player.Drag(512, 600, 512, 400, 0.5f);   // the head
			Player.Wait(0.7f);
			Player.Drag(512, 200, 512, 400, 0.5f);
			EndsInFeeding(8f);
			Assert.True(Saw("sound Opened"));
		}

		[Fact]
		public void Job17_Iguana()
		{
			Player.Load("Heal_Leguan");
			Player.Wait(0.5f);
			var mouth = Player.Where("LeguanMouth");
			for (int i = 1; i <= 5; i++)
			{
				DragTo("Fly" + i, mouth);
				Player.Wait(1f);
			}
			Assert.Equal(5, Count("sound FlyEaten"));
			EndsInFeeding(6f);
		}

		[Fact]
		public void Job18_GuineaPig()
		{
			Player.Load("Heal_Marsvin");
			Player.Wait(0.5f);
			TapOn("ToothPasteButton");
			Player.Wait(3f);
			var eyes = GameObject.Find("Eyes").transform;
			float restX = eyes.position.x;
			Player.Down(0, 400, 250);
			for (int x = 425; x <= 650; x += 25)
				Player.Move(0, x, 250);
			Assert.True(eyes.position.x > restX);   // following the finger
			Player.Up(0);
			Player.Wait(0.1f);
			Assert.True(Saw("sound BrushFinish"));
			EndsInFeeding(5f);
		}

		[Fact]
		public void Job19_Mouse()
		{
			Player.Load("Heal_Mus");
			Player.Wait(0.5f);
			Player.Tap(512, 250);   // beside the bubbles
			Assert.True(Saw("particles MissSplash"));
			for (int i = 1; i <= 5; i++)
			{
				TapOn("Bubble" + i);   // where it drifts at that moment
				Player.Wait(0.3f);
			}
			Assert.Equal(5, Count("particles BubbleBurst"));
			EndsInFeeding(6f);
		}

		[Fact]
		public void Job20_Snake()
		{
			Player.Load("Heal_Snakey");
			Player.Wait(0.5f);
			var egg = Player.Where("EggPiece3");
			for (int i = 0; i < 5; i++)
			{
				Player.Tap(egg.x, egg.y);
				Player.Wait(0.3f);
			}
			Assert.Equal(5, Reports.Count(r => r == "particles Crack"));
			EndsInFeeding(7f);
			Assert.True(Saw("sound EggCrash"));
		}

		[Fact]
		public void Job21_Snail()
		{
			Player.Load("Heal_Snigel");
			Player.Wait(0.5f);
			var goal = Player.Where("SnailGoal");
			for (int i = 1; i <= 3; i++)
			{
				DragTo("Snailworm" + i, goal);
				Player.Wait(0.5f);
			}
			Assert.Equal(3, Count("sound WormCorrect"));
			EndsInFeeding(6f);
		}
	}
}
