/*
 * Builds one SpriteAnimsHelper per test with a looping 4-frame Walk and a one-shot 5-frame Jump,
 * both at 10 fps, and lets one frame pass. The tests then drive it through Play, SetFrame,
 * ShowFramePercent and AdvanceAnimation while Player.Wait moves time on. Each check reads
 * GetCurrentFrame, so every expected frame follows from 0.1 s per frame.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>SpriteAnimsHelper's frames and lengths: a 4-frame loop and a 5-frame one-shot, both at 10 fps.</summary>
	public class SpriteRules : World
	{
		readonly SpriteAnimsHelper sprite;

		public SpriteRules()
		{
			sprite = Art.Sprite(new GameObject("Sprite"), Art.Frames("Walk", 4, 10f, true), Art.Frames("Jump", 5, 10f));
			Host.Frame();
		}

		[Fact]
		public void Play_RunsAtFps_LoopWraps_OneShotStopsOnItsEnd()
		{
			sprite.Play("Walk");
			// At 0.1 s per frame, 0.3 s lands on Walk's frame 3; the next 0.1 s passes its last
			// frame and wraps to 0.
			Player.Wait(0.3f);
			Assert.Equal(3, sprite.GetCurrentFrame());
			Player.Wait(0.1f);
			Assert.Equal(0, sprite.GetCurrentFrame());

			// Starts Jump at frame 2, so 0.1 s later it shows 3, and a further second leaves it
			// held on its last frame, 4.
			sprite.Play("Jump", 2);
			Player.Wait(0.1f);
			Assert.Equal(3, sprite.GetCurrentFrame());
			Player.Wait(1f);
			Assert.Equal(4, sprite.GetCurrentFrame());
			sprite.SetFrame(1);   // stopped at its end: stays put
			Player.Wait(0.5f);
			Assert.Equal(1, sprite.GetCurrentFrame());

			// With the third argument set, Jump begins on its last frame, 4, and one second later
			// it is on 0.
			sprite.Play("Jump", -1, true);
			Assert.Equal(4, sprite.GetCurrentFrame());
			Player.Wait(1f);
			Assert.Equal(0, sprite.GetCurrentFrame());

			sprite.Play("NoSuchAnim");   // ignored
			Assert.Equal(0, sprite.GetCurrentFrame());
			// Jump, not Walk, is still current after the ignored Play, hence 5 frames.
			Assert.Equal(5, sprite.GetLengthFrames());
		}

		[Fact]
		public void SetFrame_AndShowFramePercent_ClampToTheAnimation()
		{
			sprite.SetAnimation("Jump", false);
			sprite.SetFrame(99);
			Assert.Equal(4, sprite.GetCurrentFrame());
			sprite.SetFrame(-3);
			Assert.Equal(0, sprite.GetCurrentFrame());

			Assert.False(sprite.ShowFramePercent(0.5f));
			Assert.Equal(2, sprite.GetCurrentFrame());
			Assert.True(sprite.ShowFramePercent(0.99f));
			Assert.Equal(4, sprite.GetCurrentFrame());
			Assert.True(sprite.ShowFramePercent(1.5f));
			Assert.False(sprite.ShowFramePercent(-1f));
			Assert.Equal(0, sprite.GetCurrentFrame());

			sprite.Play("Walk");
			sprite.ShowFramePercent(0.25f, true);   // stops playing
			Player.Wait(0.5f);
			Assert.Equal(1, sprite.GetCurrentFrame());
		}

		[Fact]
		public void Lengths_AndAdvanceAnimation()
		{
			Assert.Equal(0.4f, sprite.GetLengthSeconds(), 4);   // the first is current
			Assert.Equal(0.5f, sprite.GetLengthSeconds("Jump"), 4);
			Assert.Equal(0f, sprite.GetLengthSeconds("NoSuchAnim"));

			sprite.SetAnimation("Walk", false);
			sprite.AdvanceAnimation(5);
			Assert.Equal(1, sprite.GetCurrentFrame());
			sprite.AdvanceAnimation(-2);
			Assert.Equal(3, sprite.GetCurrentFrame());

			sprite.SetAnimation("Jump", false);
			sprite.AdvanceAnimation(10);
			Assert.Equal(4, sprite.GetCurrentFrame());
			sprite.AdvanceAnimation(-10);
			Assert.Equal(0, sprite.GetCurrentFrame());
		}
	}
}
