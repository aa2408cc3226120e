/*
 * Checks the MelreDor controller's rules through the activity calls it reports. The rules cover
 * which tiles show or hide for each state and for the two settings toggles, across pause and
 * resume, after web view closes, and once the promo expires. Mark stores the current count of
 * Reports, and Since looks only at reports after that mark, so each step is judged apart from the
 * ones before. Show, Hide and MD are internal static so the offline class can reuse them. That
 * class points ProductList at a free port and runs failing service answers and images, expecting
 * the promo tile to stay off and the matching Error to be set.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using MelreDor;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>MelreDor's state rules, seen through the activity calls ("android currentActivity.…").</summary>
	public class MelreDorRules : World
	{
		internal const string Act = "android currentActivity.";
		/// <summary>
		/// The trailing comma ends the tile argument, so matching by prefix on one tile cannot
		/// match a longer name that starts the same way.
		/// </summary>
		internal static string Show(string tile) { return Act + "showTile(" + tile + ","; }
		internal static string Hide(string tile) { return Act + "hideTile(" + tile + ","; }
		internal static Controller MD { get { return Controller.Instance; } }

		int mark;
		void Mark() { mark = Reports.Count; }
		/// <summary>
		/// With no Mark call, mark is 0 and every report counts.
		/// </summary>
		bool Since(string prefix) { return Reports.Skip(mark).Any(r => r.StartsWith(prefix)); }
		/// <summary>
		/// Unlike Since, this counts over all reports, not just those since the mark.
		/// </summary>
		int Count(string prefix) { return Reports.Count(r => r.StartsWith(prefix)); }

		/// <summary>Intro, then the menu's ShowGUI two seconds in.</summary>
		void Menu()
		{
			// Three seconds covers the menu's ShowGUI and the promo load, so the promo tile has
			// shown by the end.
			Player.Load("_Intro");
			Player.Wait(3f);
			Assert.Equal(ControllerState.Visible, MD.State);
			Assert.True(SawStart(Show("promo")));
		}

		[Fact]
		public void TilesShowByStateAndToggles()
		{
			Player.Load("_Intro");
			Player.Wait(1f);
			Assert.Equal(ControllerState.Started, MD.State);
			Assert.False(SawStart(Act + "showTile"));   // Starting/Started only log

			Player.Wait(2f);
			Assert.Equal(ControllerState.Visible, MD.State);
			Assert.True(SawStart(Show("settings")) && SawStart(Show("parents")) && SawStart(Show("promo")));

			Mark();
			// HideGUI sets Hidden and hides all three tiles. ShowGUI(true, true) then gives
			// SansPromoVisible, which shows settings and parents and hides promo outright.
			Facade.HideGUI(true);
			Assert.Equal(ControllerState.Hidden, MD.State);
			Assert.True(Since(Hide("settings")) && Since(Hide("parents")) && Since(Hide("promo")));

			Mark();
			Facade.ShowGUI(true, true);
			Assert.Equal(ControllerState.SansPromoVisible, MD.State);
			Assert.True(Since(Show("settings")) && Since(Show("parents")) && Since(Hide("promo")));
			Assert.False(Since(Show("promo")));

			// The settings page's two toggles keep their tiles off.
			Facade.HideGUI(true);
			// With both prefs at "1" before ShowGUI, only settings shows, even after a second's
			// wait for the promo.
			Player.Pref(Parents.ParentsPrefsKey, "1");
			Player.Pref(Promo.PromoPrefsKey, "1");
			Mark();
			Facade.ShowGUI(true, false);
			Player.Wait(1f);
			Assert.True(Since(Show("settings")));
			Assert.False(Since(Show("parents")) || Since(Show("promo")));
		}

		[Fact]
		public void LaunchCountedOncePerStart()
		{
			// Starting from a stored 4, the first menu load raises the count to 5 and reports App
			// Started once. The two hide-and-show rounds leave both alone, but each reports
			// another promo impression, three in all.
			Player.Pref("numberOfLaunches", "4");
			Menu();
			for (int i = 0; i < 2; i++)
			{
				Facade.HideGUI(true);   // back to the menu
				Facade.ShowGUI(true, false);
				Player.Wait(1f);
			}
			Assert.Equal(5, PlayerPrefs.GetInt("numberOfLaunches"));
			Assert.Equal(1, Count(Act + "trackEvent({\"event\":\"App Started\""));
			Assert.True(Saw(Act + "trackEvent({\"event\":\"App Started\",\"properties\":{\"count\":5}})"));
			Assert.Equal(3, Count(Act + "trackEvent({\"event\":\"XPromo - Impression Icon On Home Screen\""));
		}

		[Fact]
		public void PromoExpiresTwoMinutesAfterItsLoad()
		{
			Menu();
			Facade.HideGUI(true);
			// After 100 seconds hidden, the promo is still within its two minutes and shows at
			// once. 30 more seconds makes 130, past two minutes, so the next ShowGUI reloads the
			// service first and the tile follows within a second.
			Player.Wait(100f);
			Mark();
			Facade.ShowGUI(true, false);
			Assert.True(Since(Show("promo")));   // still fresh: shown at once

			Facade.HideGUI(true);
			Player.Wait(30f);
			Mark();
			Facade.ShowGUI(true, false);
			Assert.False(Since(Show("promo")));  // expired: the service loads again first
			Player.Wait(1f);
			Assert.True(Since(Show("promo")));

			Facade.HideGUI(true);
			Mark();
			Facade.ShowGUI(true, false);
			Assert.True(Since(Show("promo")));   // that load restarted the clock
		}

		[Fact]
		public void PauseAndResumeFollowStateAndToggles()
		{
			Menu();
			Mark();
			// The pause hides promo and parents and shows nothing. The parents pref set while
			// paused keeps parents hidden on resume, while promo and settings show.
			Player.Pause();
			Assert.True(Since(Hide("promo")) && Since(Hide("parents")));
			Assert.False(Since(Act + "showTile"));
			Player.Pref(Parents.ParentsPrefsKey, "1");   // the settings page, while paused
			Player.Resume();
			Assert.True(Since(Hide("parents")) && Since(Show("promo")) && Since(Show("settings")));
			Assert.False(Since(Show("parents")));

			// The second round swaps the toggles, so parents shows and promo is hidden. The
			// one-second wait gives a promo load time to happen before the check that none shows.
			Player.Pause();
			Player.Pref(Parents.ParentsPrefsKey, "0");
			Player.Pref(Promo.PromoPrefsKey, "1");
			Mark();
			Player.Resume();
			Player.Wait(1f);
			Assert.True(Since(Show("parents")) && Since(Hide("promo")));
			Assert.False(Since(Show("promo")));

			// While Hidden, a pause and resume report no tile call at all.
			Facade.HideGUI(true);
			Mark();
			Player.Pause();
			Player.Resume();
			Assert.False(Since(Act + "showTile") || Since(Act + "hideTile"));
		}

		[Fact]
		public void WebViewCloseReloadsWhatThePauseDeferred()
		{
			Menu();
			// With the parents web view up, a pause hides promo but not parents. The resume then
			// holds parents back until the view's did-disappear with "closed".
			Player.Send("MelreDor", "InvokeOnParentsWebViewWillAppear", "open");
			Mark();
			Player.Pause();
			Assert.True(Since(Hide("promo")));
			Assert.False(Since(Hide("parents")));   // its web view is up
			Player.Resume();
			Assert.False(Since(Show("parents")));
			Player.Send("MelreDor", "InvokeOnParentsWebViewDidDisappear", "closed");
			Assert.True(Since(Show("parents")));

			// Without a pause a close reloads only on "error".
			Player.Send("MelreDor", "InvokeOnParentsWebViewWillAppear", "open");
			Mark();
			Player.Send("MelreDor", "InvokeOnParentsWebViewDidDisappear", "closed");
			Assert.False(Since(Show("parents")));
			Player.Send("MelreDor", "InvokeOnParentsWebViewDidDisappear", "error");
			Assert.True(Since(Show("parents")));

			// The promo web view follows the same rule, with a second's wait each time, since the
			// promo tile shows only after its load.
			Player.Send("MelreDor", "InvokeOnPromoWebViewWillAppear", "open");
			Mark();
			Player.Pause();
			Player.Resume();
			Assert.False(Since(Show("promo")));
			Player.Send("MelreDor", "InvokeOnPromoWebViewDidDisappear", "closed");
			Player.Wait(1f);
			Assert.True(Since(Show("promo")));

			Player.Send("MelreDor", "InvokeOnPromoWebViewWillAppear", "open");
			Mark();
			Player.Send("MelreDor", "InvokeOnPromoWebViewDidDisappear", "closed");
			Player.Wait(1f);
			Assert.False(Since(Show("promo")));
			Player.Send("MelreDor", "InvokeOnPromoWebViewDidDisappear", "error");
			Player.Wait(1f);
			Assert.True(Since(Show("promo")));
		}

		[Fact]
		public void SettingsPageHasEachKeyOnceWithItsCurrentValue()
		{
			Player.Load("_Intro");
			Player.Load("_Intro");   // Intro registers its toggles again
			Player.Wait(0.5f);
			// Prefs set after the loads must appear in the list (music false, hide_promo true),
			// and the second Intro load must not add a key twice.
			Player.Pref("music_enabled", "0");
			Player.Pref(Promo.PromoPrefsKey, "1");
			Player.Send("MelreDor", "OnSettingsTap");
			Assert.True(Saw(Act + "showSettings([{\"key\":\"music_enabled\",\"type\":\"toggle\",\"value\":false},"
				+ "{\"key\":\"hide_for_parents\",\"type\":\"toggle\",\"value\":false},"
				+ "{\"key\":\"hide_promo\",\"type\":\"toggle\",\"value\":true}])"));
		}
	}

	/// <summary>The promo service's and image's failures, from a start without the stand-in server.</summary>
	public class MelreDorRulesOffline : World
	{
		public MelreDorRulesOffline() : base(false) { }

		int mark;
		/// <summary>
		/// Same as MelreDorRules.Since; mark is set directly from Reports.Count before each case.
		/// </summary>
		bool Since(string prefix) { return Reports.Skip(mark).Any(r => r.StartsWith(prefix)); }

		[Fact]
		public void FailingServiceOrImageLeavesPromoOff()
		{
			// The service on a port of its own, which nothing serves yet (other runs may serve the usual one).
			var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			free.Start();
			var port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			// Only the port number is replaced, so every URL on the usual port moves to the free
			// one.
			var product = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "ProductList.json")).Replace("47615", port.ToString());
			Host.RegisterResource("ProductList", new TextAsset(product));

			// The launch finds nothing on that port: the menu is Visible with settings and
			// parents, no promo, and Service.Error is set.
			Player.Load("_Intro");
			Player.Wait(3f);
			Assert.Equal(ControllerState.Visible, MelreDorRules.MD.State);
			Assert.True(SawStart(MelreDorRules.Show("settings")) && SawStart(MelreDorRules.Show("parents")));
			Assert.False(SawStart(MelreDorRules.Show("promo")));
			Assert.NotNull(MelreDorRules.MD.Service.Error);

			var dir = Path.Combine(Path.GetTempPath(), "vet-promo-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			// A valid Tile answer whose image is served from the same port, with an empty page
			// URL.
			var good = "{\"mode\":\"Tile\",\"image_url\":\"http://127.0.0.1:" + port + "/promo.png\",\"page_url\":\"\"}";
			try
			{
				using (new PromoStandIn.PromoServer(port, dir))
				{
					// answer, image bytes (null: none), product's CrossPromoAPI, whose load fails
					var cases = new[] {
						Tuple.Create(good, (byte[])null, "Tile", "promo"),
						Tuple.Create(good, new byte[0], "Tile", "promo"),
						Tuple.Create("not json", new byte[] { 1 }, "Tile", "service"),
						Tuple.Create(good.Replace("Tile", "None"), new byte[] { 1 }, "Tile", "service"),
						Tuple.Create(good, new byte[] { 1 }, "None", "service"),
						Tuple.Create(good, new byte[] { 1 }, "Banner", "service"),
					};
					// Each case rewrites the files and the product's CrossPromoAPI, then forces a
					// reload. No case may show the promo, and Item4 says which Error must be set.
					// A missing or empty promo.png fails the image (Promo.Error). A non-JSON
					// answer, an answer in None mode, or a product set to None or Banner fails the
					// service.
					foreach (var c in cases)
					{
						File.WriteAllText(Path.Combine(dir, "promo.json"), c.Item1);
						// promo.png is deleted first so that a case with null bytes serves no
						// image at all.
						File.Delete(Path.Combine(dir, "promo.png"));
						if (c.Item2 != null) File.WriteAllBytes(Path.Combine(dir, "promo.png"), c.Item2);
						// Only the quoted "Tile" in the product text is replaced by the case's
						// mode.
						Host.RegisterResource("ProductList", new TextAsset(product.Replace("\"Tile\"", "\"" + c.Item3 + "\"")));
						mark = Reports.Count;
						// A promo web view close with "error" is what reloads the promo here,
						// without a pause.
						Player.Send("MelreDor", "InvokeOnPromoWebViewDidDisappear", "error");
						Player.Wait(1f);
						Assert.False(Since(MelreDorRules.Show("promo")), c.ToString());
						Assert.Equal(c.Item4 == "service", MelreDorRules.MD.Service.Error != null);
						Assert.Equal(c.Item4 == "promo", MelreDorRules.MD.Promo.Error != null);
					}

					// With no promo data a resume loads it again.
					Host.RegisterResource("ProductList", new TextAsset(product));
					mark = Reports.Count;
					// ProductList was restored just above, and the last case left a good answer
					// and a one-byte image, so this resume's load succeeds.
					Player.Pause();
					Player.Resume();
					Player.Wait(1f);
					Assert.True(Since(MelreDorRules.Show("promo")));
				}
			}
			finally { Directory.Delete(dir, true); }
		}
	}
}
