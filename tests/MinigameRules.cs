using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The cat's dirt and the frog's spots wearing off, and the worm's knot steps, in the example's scenes.</summary>
	public class MinigameRules : World
	{
		[Fact]
		public void DirtSpot_IsDoneWhenItsLastFrameShows()
		{
			Player.Load("Heal_Cat");
			var dirt = GameObject.Find("Dirt0").GetComponent<DirtSpots>();   // 5 frames
			var look = dirt.GetComponent<SpriteAnimsHelper>();
			float full = dirt.POWERRR;
			Assert.False(dirt.ModPower(-full * 0.5f));
			Assert.Equal(2, look.GetCurrentFrame());
			Assert.True(dirt.ModPower(-full * 0.3f));   // 80 % worn shows the last frame, power left or not
			Assert.Equal(4, look.GetCurrentFrame());
			dirt.ResetPower();
			Assert.False(dirt.ModPower(-full * 0.01f));
			Assert.Equal(0, look.GetCurrentFrame());
			Assert.True(dirt.ModPower(-full * 2f));   // worn past nothing
		}

		[Fact]
		public void FrogSpot_IsDoneOnceWhenItsPowerIsGone_AndSpotsOverTheScreenEdgeGo()
		{
			Player.Load("Heal_Grodilainen");
			var spot = GameObject.Find("FrogSpot0").GetComponent<FrogSpot>();
			Assert.False(spot.ModPower(1f - spot.POWERRR));
			Assert.True(spot.ModPower(-1f));
			Assert.False(spot.ModPower(-1f));   // counted once
			Host.Frame();
			Assert.True(Saw("anim FrogSpot0 SpotFade"));
			Player.Wait(0.6f);   // its fade is 0.5 s
			Assert.Null(GameObject.Find("FrogSpot0"));

			// Radius 1 around x = 6.2 crosses the right edge (x 6.67); around x = 4 it does not.
			Scenes.Obj("EdgeSpot", 6.2f, 0f, 1f).AddComponent<FrogSpot>().radius = 1f;
			Scenes.Obj("InnerSpot", 4f, 0f, 1f).AddComponent<FrogSpot>().radius = 1f;
			Player.Wait(0.1f);
			Assert.Null(GameObject.Find("EdgeSpot"));
			Assert.NotNull(GameObject.Find("InnerSpot"));
		}

		/// <summary>Finger down at height y1, moved to y2, lifted; then the worm's busy time passes.</summary>
		static void Pull(float y1, float y2)
		{
			Player.Down(0, 512, y1);
			Player.Move(0, 512, y2);
			Player.Up(0);
			Player.Wait(0.6f);
		}

		[Fact]
		public void Worm_PullingAnEndTowardTheMiddleSteps_PushingItBackUndoesAStep()
		{
			// 768 px high: the middle at 384, a step is a 77 px pull, a push's full reach 192 px.
			Player.Load("Heal_Worm");
			var knot = GameObject.Find("Knot").GetComponent<SpriteAnimsHelper>();   // frame n + 1 after n steps
			Pull(200, 290);   // the tail, up
			Assert.Equal(2, knot.GetCurrentFrame());
			Pull(600, 560);   // the head, down, not far enough
			Assert.Equal(2, knot.GetCurrentFrame());
			Pull(600, 510);
			Assert.Equal(3, knot.GetCurrentFrame());
			Pull(200, 130);   // the tail pushed back down 70 px
			Assert.Equal(2, knot.GetCurrentFrame());
			Pull(200, 290);
			Assert.Equal(3, knot.GetCurrentFrame());
		}
	}
}
