/*
 * Builds Probe touchables by hand under a main camera and one VirtualTouch. It sends taps and
 * finger moves at their screen spots through Player, then reads each Probe's log to see which one
 * claimed the touch. Kind is set by Make and picks the probe's position test in Start.
 */
using System.Collections.Generic;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Touchable_Abstract's tests and claims as VirtualTouch runs them, on pieces built by hand.</summary>
	public class TouchRules : World
	{
		/// <summary>A touchable that writes down what reaches it; 100 px reach, a 40 px half-size box.</summary>
		public class Probe : Touchable_Abstract
		{
			public string Kind = "proxy";
			public readonly List<string> Got = new List<string>();

			protected override void Start()
			{
				base.Start();
				// The reach is kept squared: 100 × 100 = 10000.
				TestDistSqr = 100f * 100f;
				TestSize = new Vector2(40f, 40f);
				// Kind is read only here, so it must be set before Start runs; every test calls
				// Host.Frame after Make and before touching.
				if (Kind == "box") TouchPosTest = BoxTest;
				if (Kind == "height") TouchPosTest = HeightTest;
			}

			protected override void OnTouchBegin(VirtualTouch.VTouch touch) { Got.Add("begin"); }
			protected override void OnTouchMove(VirtualTouch.VTouch touch) { Got.Add("move"); }
			protected override void OnTouchFinish(VirtualTouch.VTouch touch) { Got.Add("end"); }
		}

		public TouchRules()
		{
			Scenes.MainCamera();
			new GameObject("Touches").AddComponent<VirtualTouch>();
		}

		static Probe Make(string name, float x, float y, float z = 0f, string kind = "proxy")
		{
			var p = Scenes.Obj(name, x, y, z).AddComponent<Probe>();
			p.Kind = kind;
			return p;
		}

		/// <summary>A tap at (dx, dy) pixels from the probe's spot on screen.</summary>
		static void TapNear(Probe p, float dx, float dy)
		{
			var at = Player.Where(p.name);
			Player.Tap(at.x + dx, at.y + dy);
		}

		static string Seen(Probe p)
		{
			// Joins the log and clears it, so each call returns only what arrived since the last
			// call, or an empty string when nothing did.
			var s = string.Join(",", p.Got);
			p.Got.Clear();
			return s;
		}

		[Fact]
		public void Proximity_TheNearestInReachClaims()
		{
			// 76.8 px apart on screen.
			var a = Make("A", 0, 0);
			var b = Make("B", 1, 0);
			Host.Frame();
			// A tap 30 px right of A is 46.8 px from B, so the nearer A claims; at 50 px it is
			// 26.8 px from B and B claims; at -150 px both are over 100 px away.
			TapNear(a, 30, 0);
			Assert.Equal("begin,end", Seen(a));
			Assert.Equal("", Seen(b));
			TapNear(a, 50, 0);
			Assert.Equal("", Seen(a));
			Assert.Equal("begin,end", Seen(b));
			TapNear(a, -150, 0);   // beyond both reaches
			Assert.Equal("", Seen(a) + Seen(b));
		}

		[Fact]
		public void Depth_TheNearerZClaims()
		{
			var far = Make("Far", 0, 0, 1f);
			var near = Make("Near", 0, 0, -1f);
			var farther = Make("Farther", 0, 0, 2f);
			Host.Frame();
			TapNear(far, 0, 0);
			// All three probes share one screen spot; Near, at z -1, claims although the tap aims
			// at Far's spot.
			Assert.Equal("begin,end", Seen(near));
			Assert.Equal("", Seen(far) + Seen(farther));
		}

		[Fact]
		public void Box_ClaimsOnlyInsideItsRect()
		{
			var box = Make("Box", 0, 0, 0, "box");
			Host.Frame();
			// (30, -30) lies inside the 40 px half-size box; 50 px out on any side misses,
			// although it is still within the 100 px reach.
			TapNear(box, 30, -30);
			Assert.Equal("begin,end", Seen(box));
			TapNear(box, 50, 0);
			TapNear(box, 0, 50);
			TapNear(box, -50, 0);
			TapNear(box, 0, -50);
			Assert.Equal("", Seen(box));
		}

		[Fact]
		public void Height_TheLowestOnScreenClaims()
		{
			var high = Make("High", 0, 1, 0, "height");
			var low = Make("Low", 0, -1, 0, "height");
			Host.Frame();
			TapNear(high, 0, 0);
			Assert.Equal("begin,end", Seen(low));
			Assert.Equal("", Seen(high));
		}

		[Fact]
		public void ClaimedTouch_ReachesOnlyItsOwner()
		{
			var a = Make("A", 0, 0);
			var b = Make("B", 2, 0);
			Host.Frame();
			var at = Player.Where("A");
			var bt = Player.Where("B");
			Player.Down(0, at.x, at.y);
			Player.Move(0, bt.x, bt.y);   // now on B, still A's
			Player.Up(0);
			Host.Frame();
			Assert.Equal("begin,move,end", Seen(a));
			Assert.Equal("", Seen(b));
		}

		[Fact]
		public void InputBusy_IgnoresNewTouches_NotHeldOnes()
		{
			var a = Make("A", 0, 0);
			var b = Make("B", 2, 0);
			Host.Frame();
			var at = Player.Where("A");
			var bt = Player.Where("B");
			Player.Down(0, at.x, at.y);
			VirtualTouch.inputBusy = true;
			Player.Down(1, bt.x, bt.y);
			// Touch 0 began before inputBusy was set, so its move and lift still reach A.
			Player.Move(0, at.x + 10, at.y);
			Player.Up(0);
			VirtualTouch.inputBusy = false;
			Player.Move(1, bt.x + 10, bt.y);   // begun while busy: nobody's until it lifts
			Player.Up(1);
			Host.Frame();
			Assert.Equal("begin,move,end", Seen(a));
			Assert.Equal("", Seen(b));
		}

		[Fact]
		public void DroppingVTouches_LeavesAHeldFingerToNobody()
		{
			var a = Make("A", 0, 0);
			Host.Frame();
			var at = Player.Where("A");
			Player.Down(0, at.x, at.y);
			// With the list dropped, finger 0's move and lift reach nobody, so A logs only its
			// begin.
			VirtualTouch.VTouches = null;
			Player.Move(0, at.x + 10, at.y);
			Player.Up(0);
			Host.Frame();
			Assert.Equal("begin", Seen(a));
		}
	}
}
