/*
 * Drives the menu through the platform's messages to the MelreDor object, then checks the activity
 * calls it reports back, for jobs 24, 25 and 23. Player.Send plays the platform's side.
 * Reports.Clear is called before a step so that the SawStart checks after it see only calls made
 * since. The offline class points ProductList at a free loopback port with nothing on it and
 * launches. It then brings up PromoServer on that same port, so a pause and resume finds the promo
 * reachable. The temporary promo folder is deleted in a finally block whatever the asserts do.
 */
using System;
using System.IO;
using Example;
using MelreDor;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>MelreDor's jobs (24, 25): the platform's calls into the game from the menu, and what it asks back.</summary>
	public class MelreDorJobs : World
	{
		/// <summary>
		/// Prefix of each activity call the checks look for; a method name and its arguments are
		/// appended to it.
		/// </summary>
		const string Act = "android currentActivity.";

		/// <summary>
		/// The three-second wait lets the default load reach the menu before a job starts sending
		/// messages.
		/// </summary>
		static void Menu()
		{
			Player.Load();
			Player.Wait(3f);
		}

		/// <summary>
		/// Three fingers held together for 2.1 seconds and then lifted pass the parental lock;
		/// Job24's one-finger tap fails it.
		/// </summary>
		static void ThreeFingers()
		{
			Player.Down(0, 300, 600);
			Player.Down(1, 500, 600);
			Player.Down(2, 700, 600);
			Player.Wait(2.1f);
			Player.Up(0);
			Player.Up(1);
			Player.Up(2);
		}

		[Fact]
		public void Job24_ParentsArea()
		{
			Menu();
			// The parents tap turns both tiles off and shows the lock. A failed unlock must give
			// the parents tile back and report the impression with unlocks "no".
			Player.Send("MelreDor", "OnParentsTap");
			Assert.True(Saw(Act + "setParentsTileEnabled(false)") && Saw(Act + "setPromoTileEnabled(false)"));
			Assert.True(ParentalLock.visible);
			Player.Tap(500, 500);   // one finger: fails
			Assert.False(ParentalLock.visible);
			Assert.True(SawStart(Act + "trackEvent({\"event\":\"Lock Screen - Impression\",\"properties\":{\"unlocks\":\"no\""));
			Assert.True(Saw(Act + "setParentsTileEnabled(true)"));
			Assert.False(SawStart(Act + "openParentsWebView"));
			Assert.Equal("_Menu", Application.loadedLevelName);   // the tap did not reach Play

			Player.Send("MelreDor", "OnParentsTap");
			// The second try passes, so the parents web view opens on the page at the local port.
			ThreeFingers();
			Assert.True(Saw(Act + "openParentsWebView(http://127.0.0.1:47615/parents.html, false)"));

			// The web view comes up, the game goes behind it and back, then the view closes.
			Player.Send("MelreDor", "InvokeOnParentsWebViewWillAppear", "open");
			// Once the view will appear, the volume fades to zero within 1.5 seconds. Reports is
			// cleared during the pause so the check below proves that the resume alone did not
			// bring the parents tile back.
			Player.Wait(1.5f);
			Assert.Equal(0f, AudioListener.volume, 3);
			Player.Pause();
			Reports.Clear();
			Player.Resume();
			Assert.False(SawStart(Act + "showTile(parents,"));
			// Only the did-disappear message shows the parents tile again; the volume is back to
			// at least 1 after another 1.5 seconds.
			Player.Send("MelreDor", "InvokeOnParentsWebViewDidDisappear", "closed");
			Assert.True(SawStart(Act + "showTile(parents,"));
			Player.Wait(1.5f);
			Assert.True(AudioListener.volume >= 1f);
		}

		[Fact]
		public void Job25_PromoSettingsVideoAndLinks()
		{
			// The intro's movie: the tiles go and the audio fades while it plays, both come back after.
			Player.Load();
			// At 0.3 seconds in, the intro has already asked the platform to play its movie.
			Player.Wait(0.3f);
			Assert.True(Saw(Act + "playVideo(TelvelixVet_566.mp4)"));
			Player.Send("MelreDor", "InvokeOnVideoWillAppear");
			Assert.True(SawStart(Act + "hideTile(settings,") && SawStart(Act + "hideTile(parents,") && SawStart(Act + "hideTile(promo,"));
			Player.Wait(2.7f);
			Assert.Equal(0f, AudioListener.volume, 3);
			// Cleared so the showTile checks below see only what the did-disappear message caused.
			Reports.Clear();
			Player.Send("MelreDor", "InvokeOnVideoDidDisappear", "done");
			Assert.True(SawStart(Act + "showTile(settings,") && SawStart(Act + "showTile(parents,") && SawStart(Act + "showTile(promo,"));
			Player.Wait(1.5f);
			Assert.True(AudioListener.volume >= 1f);

			// The promo tap opens the promo page. The settings tap lists the three toggles at
			// their defaults: music on, both hide toggles off.
			Player.Send("MelreDor", "OnPromoTap", "tile");
			Assert.True(Saw(Act + "openWebView(http://127.0.0.1:47615/page.html)"));
			Player.Send("MelreDor", "OnSettingsTap");
			Assert.True(Saw(Act + "showSettings([{\"key\":\"music_enabled\",\"type\":\"toggle\",\"value\":true},"
				+ "{\"key\":\"hide_for_parents\",\"type\":\"toggle\",\"value\":false},"
				+ "{\"key\":\"hide_promo\",\"type\":\"toggle\",\"value\":false}])"));

			// A custom link with no handler logs no error. Once OnWebNavigation has a handler, the
			// link's URL reaches it unchanged.
			Player.Send("MelreDor", "OnWebViewCustomLink", "telvelix://dog");
			Assert.False(SawStart("error"));
			string link = null;
			Controller.Instance.OnWebNavigation += url => link = url;
			Player.Send("MelreDor", "OnWebViewCustomLink", "telvelix://cat");
			Assert.Equal("telvelix://cat", link);

			// Audio focus -1 fades the volume to zero and 1 brings it back, each within 1.5
			// seconds.
			Player.Send("MelreDor", "OnAudioFocusChange", "-1");
			Player.Wait(1.5f);
			Assert.Equal(0f, AudioListener.volume, 3);
			Player.Send("MelreDor", "OnAudioFocusChange", "1");
			Player.Wait(1.5f);
			Assert.True(AudioListener.volume >= 1f);

			// ran records which callback ran and in what order: the one-finger tap gives "fail ",
			// the three fingers "pass ", each once.
			string ran = "";
			Controller.Instance.ShowParentalLock(() => ran += "pass ", () => ran += "fail ");
			Player.Tap(500, 500);
			Controller.Instance.ShowParentalLock(() => ran += "pass ", () => ran += "fail ");
			ThreeFingers();
			Assert.Equal("fail pass ", ran);

			// Shown without promo: the video's end brings back settings and parents, not promo.
			Controller.Instance.ShowGUI(false, true);
			Player.Send("MelreDor", "InvokeOnVideoWillAppear");
			Reports.Clear();
			Player.Send("MelreDor", "InvokeOnVideoDidDisappear", "done");
			Assert.True(SawStart(Act + "showTile(settings,") && SawStart(Act + "showTile(parents,"));
			Assert.False(SawStart(Act + "showTile(promo,"));
		}
	}

	/// <summary>MelreDor's tiles (job 23), with a promo service of the test's own that is down at launch.</summary>
	public class MelreDorJobsOffline : World
	{
		const string Act = "android currentActivity.";

		public MelreDorJobsOffline() : base(false) { }

		/// <summary>
		/// The trailing comma ends the tile argument, so a tile name cannot match a longer name
		/// that starts the same way.
		/// </summary>
		bool Tile(string call, string tile) { return SawStart(Act + call + "(" + tile + ","); }

		[Fact]
		public void Job23_TilesAndLaunch()
		{
			// Port 0 lets the OS pick a free loopback port. The listener is stopped at once so the
			// launch finds nothing there, and PromoServer reuses the same port below.
			var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			free.Start();
			var host = "http://127.0.0.1:" + ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			// The usual host in ProductList.json is replaced by the free one, so the game's
			// service calls go there.
			var product = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "ProductList.json"));
			Host.RegisterResource("ProductList", new TextAsset(product.Replace("http://127.0.0.1:47615", host)));
			var dir = Path.Combine(Path.GetTempPath(), "vet-promo-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			// The service answer asks for Tile mode and points the image and the page at the same
			// host; promo.png is a single byte.
			File.WriteAllText(Path.Combine(dir, "promo.json"),
				"{\"mode\":\"Tile\",\"image_url\":\"" + host + "/promo.png\",\"page_url\":\"" + host + "/page.html\"}");
			File.WriteAllBytes(Path.Combine(dir, "promo.png"), new byte[] { 1 });
			try
			{
				// Launched offline: the menu shows settings and parents, no promo.
				Player.Load();
				Player.Wait(1f);
				// At one second no tile is shown yet. By three seconds the menu is Visible, and
				// the failed service load has left Service.Error set and the promo tile off.
				Assert.False(SawStart(Act + "showTile"));
				Player.Wait(2f);
				Assert.Equal(ControllerState.Visible, Controller.Instance.State);
				Assert.True(Tile("showTile", "settings") && Tile("showTile", "parents"));
				Assert.False(Tile("showTile", "promo"));
				Assert.NotNull(Controller.Instance.Service.Error);

				// The port is read back from host: the text after its last colon.
				using (new PromoStandIn.PromoServer(int.Parse(host.Substring(host.LastIndexOf(':') + 1)), dir))
				{
					// Away and back, now online: the promo loads (service, then image) and shows.
					Reports.Clear();
					Player.Pause();
					Assert.True(Tile("hideTile", "promo") && Tile("hideTile", "parents"));
					Assert.False(SawStart(Act + "showTile"));
					Player.Resume();
					Player.Wait(1f);
					Assert.True(Tile("showTile", "settings") && Tile("showTile", "parents"));
					// The impression event must be reported before the promo tile shows with its
					// image path under Host.DataPath.
					var impression = Reports.FindIndex(r => r.StartsWith(Act + "trackEvent({\"event\":\"XPromo - Impression Icon On Home Screen\""));
					Assert.True(impression >= 0 && impression < Reports.FindIndex(r => r.StartsWith(Act + "showTile(promo, " + Host.DataPath)));
					Assert.Equal(PromoState.Complete, Controller.Instance.Promo.State);
				}

				// Play hides every tile; hidden, a pause changes nothing.
				Reports.Clear();
				TapOn("Play");
				Assert.True(Tile("hideTile", "settings") && Tile("hideTile", "parents") && Tile("hideTile", "promo"));
				Assert.Equal(ControllerState.Hidden, Controller.Instance.State);
				Player.Wait(3f);
				Reports.Clear();
				Player.Pause();
				Player.Resume();
				Assert.False(SawStart(Act + "showTile") || SawStart(Act + "hideTile"));
			}
			finally { Directory.Delete(dir, true); }
		}
	}
}
