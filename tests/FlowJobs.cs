using System.Collections;
using System.Linq;
using System.Reflection;
using Example;
using MelreDor;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The game's flow jobs (1-6) and feeding (22), played through the example's scenes.</summary>
	public class FlowJobs : World
	{
		/// <summary>
		/// Prefix of the reported activity calls. Tests append a method and its arguments, e.g. Act
		/// + "showTile(settings,".
		/// </summary>
		const string Act = "android currentActivity.";

		/// <summary>
		/// Read anew on each use, so it follows whatever GUI_Controller.GUIController holds after a
		/// scene load.
		/// </summary>
		static GUI_Controller GC { get { return GUI_Controller.GUIController; } }

		/// <summary>The lines appear in this order among the reports.</summary>
		bool InOrder(params string[] lines)
		{
			// Each search starts one past the previous match, so the lines must come in this
			// order, though other lines may sit between them. For example, if the matches are at 2
			// and then 5, at goes -1 → 2 → 5 and the result is true. An empty argument list gives
			// true.
			int at = -1;
			foreach (var line in lines)
			{
				at = Reports.IndexOf(line, at + 1);
				if (at < 0) return false;
			}
			return true;
		}

		/// <summary>
		/// Counts by prefix, so lines that carry more text after the prefix are counted too.
		/// </summary>
		int Count(string prefix) { return Reports.Count(r => r.StartsWith(prefix)); }

		/// <summary>
		/// The animal's first child is the spawned model, whose name (e.g. "Kanin_healed(Clone)")
		/// tells healed from sick. It throws a null reference if no object has that name.
		/// </summary>
		static string Look(string animal) { return GameObject.Find(animal).transform.GetChild(0).name; }

		/// <summary>Each food held at the mouth until eaten, as a player feeds.</summary>
		static void FeedAll()
		{
			// Each food is dragged with finger 0 from its own screen point to the Mouth's and held
			// for three seconds before release. The assert then requires the food object to be
			// gone.
			foreach (var food in new[] { "Apple", "Carrot", "Cookie" })
			{
				var at = Player.Where(food);
				var mouth = Player.Where("Mouth");
				Player.Down(0, at.x, at.y);
				Player.Move(0, mouth.x, mouth.y);
				Player.Wait(3f);
				Player.Up(0);
				Assert.True(GameObject.Find(food) == null, food + " not eaten");
			}
		}

		/// <summary>The room after the Play tap (or loaded) and `wait` seconds for its animals.</summary>
		static void Room(float wait = 2f)
		{
			// Loads the room scene directly instead of going through the menu, then runs `wait`
			// seconds of frames.
			Player.Load("_CharacterSelect");
			Player.Wait(wait);
		}

		[Fact]
		public void Job01_Start()
		{
			// The settings list is static across runs: emptied, so what shows is the intro's registration.
			((IList)typeof(AndroidSettings).GetField("s_Settings", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			// After Player.Load() the intro is the loaded scene; one simulated second later the
			// menu is.
			Player.Load();
			Assert.Equal("_Intro", Application.loadedLevelName);
			Player.Wait(1f);
			Assert.Equal("_Menu", Application.loadedLevelName);
			Assert.Equal("[{\"key\":\"music_enabled\",\"type\":\"toggle\",\"value\":true},"
				+ "{\"key\":\"hide_for_parents\",\"type\":\"toggle\",\"value\":false},"
				+ "{\"key\":\"hide_promo\",\"type\":\"toggle\",\"value\":false}]", AndroidSettings.GetSettingsString());
			Assert.True(Saw(Act + "playVideo(TelvelixVet_566.mp4)"));
			Assert.True(Saw(Act + "trackEvent({\"event\":\"App Started\",\"properties\":{\"count\":1}})"));
			Assert.Equal(1, PlayerPrefs.GetInt("numberOfLaunches"));
			Assert.Equal(ControllerState.Started, Controller.Instance.State);
			Assert.NotNull(Controller.Instance.Service.PromoData);

			// Taller screens get the larger movies; MelreDor starts only once.
			foreach (var h in new[] { 1000, 1536 })
			{
				// The width keeps a 4:3 shape: 1000 gives 1333x1000 and 1536 gives 2048x1536, both
				// at 320 dpi.
				Host.SetScreen(h * 4 / 3, h, 320);
				Player.Load();
				Player.Wait(1f);
			}
			Assert.True(Saw(Act + "playVideo(TelvelixVet_1134.mp4)") && Saw(Act + "playVideo(TelvelixVet_1514.mp4)"));
			// The prefix stops before the properties, so any App Started event counts whatever its
			// count value is. One over three loads means the later loads tracked nothing.
			Assert.Equal(1, Count(Act + "trackEvent({\"event\":\"App Started\""));
		}

		[Fact]
		public void Job02_Menu()
		{
			Player.Load();
			Player.Wait(0.2f);
			Assert.Equal("_Menu", Application.loadedLevelName);
			Assert.True(GC.FadePlane.gameObject.activeSelf);
			Player.Wait(1.5f);
			Assert.False(GC.FadePlane.gameObject.activeSelf);   // faded in
			Assert.False(SawStart(Act + "showTile"));
			// Here the music only has to be audible. A second later it must sit at 0.5, compared
			// to three decimals.
			Assert.True(GC.Music_SoundSource.isPlaying && GC.Music_SoundSource.volume > 0.2f);
			Player.Wait(1f);
			Assert.Equal(0.5f, GC.Music_SoundSource.volume, 3);
			Assert.True(SawStart(Act + "showTile(settings,") && SawStart(Act + "showTile(parents,") && SawStart(Act + "showTile(promo,"));

			Reports.Clear();
			TapOn("Play");
			Assert.True(SawStart(Act + "hideTile(settings,") && SawStart(Act + "hideTile(parents,") && SawStart(Act + "hideTile(promo,"));
			// At most 200 frames, so a loader that never shows fails the next assert instead of
			// looping forever.
			for (int i = 0; i < 200 && !GC.LoaderColor.gameObject.activeSelf; i++) Host.Frame();
			Assert.True(GC.LoaderColor.gameObject.activeSelf);   // the loader shows while the room loads
			Player.Wait(3f);
			Assert.True(InOrder("scene _Loader", "scene _CharacterSelect"));
			Assert.False(SawStart("anim"));   // a fade, no curtain
			Assert.False(GC.LoaderColor.gameObject.activeSelf);
			Assert.True(GC.LoaderColor.GetCurrentFrame() >= 15);   // one frame on per animal spawned
			Assert.Equal(15, Game_Controller.HealedAnimal.Count);
			Assert.False(VirtualTouch.inputBusy);
		}

		[Fact]
		public void Job03_SceneSwitches()
		{
			// Before each switch a fresh Material is registered under "Sheet". The check at the
			// top of the loop proves the previous one was still cached. The check after the switch
			// proves the cache was emptied during the switch.
			var sheet = new Material(Shader.Find("Unlit/Transparent"));
			Host.RegisterResource("Sheet", sheet);
			Room();
			var switches = new[] {
				new { Type = GUI_Controller.TransitionType.Curtain, To = "Heal_Worm", Curtain = "Gardin(Clone)" },
				new { Type = GUI_Controller.TransitionType.Stars, To = "_Feeding", Curtain = "StarGardin(Clone)" },
				new { Type = GUI_Controller.TransitionType.Clouds, To = "_CharacterSelect", Curtain = "CloudGardin(Clone)" },
				new { Type = GUI_Controller.TransitionType.Fade, To = "_Menu", Curtain = (string)null },
			};
			foreach (var s in switches)
			{
				// The cached sheet is replaced in Resources: only a cleared TPackManager loads the new one.
				Assert.Same(sheet, TPackManager.GetSheet("Sheet"));
				// The new material is assigned to sheet in the same statement, so the check after
				// the switch compares against it.
				Host.RegisterResource("Sheet", sheet = new Material(Shader.Find("Unlit/Transparent")));
				Reports.Clear();
				GUI_Controller.SwitchScene(s.To, s.Type);
				// A tap (on the room's Cat) once the new scene is in, while the switch still runs, is ignored.
				for (int i = 0; i < 300 && !(Saw("scene " + s.To) && !Game_Controller.isLoading); i++) Host.Frame();
				// The loop stops once the target scene has been reported and
				// Game_Controller.isLoading is false, within 300 frames. Input must still be busy
				// at that point.
				Assert.True(VirtualTouch.inputBusy, s.To);
				Player.Tap(113, 553);
				Player.Wait(4f);
				Assert.False(VirtualTouch.inputBusy, s.To);
				// Still on s.To after the wait, so the tap changed nothing.
				Assert.Equal(s.To, Application.loadedLevelName);
				Assert.Same(sheet, TPackManager.GetSheet("Sheet"));   // cleared in between
				// The fade has no curtain: only the loader and target scenes are checked, and no
				// anim line may appear. A curtain closes before the loader, opens after the
				// target, and is gone afterwards.
				if (s.Curtain == null)
					Assert.True(InOrder("scene _Loader", "scene " + s.To) && !SawStart("anim"), s.To);
				else
				{
					Assert.True(InOrder("anim " + s.Curtain + " Close", "scene _Loader", "scene " + s.To, "anim " + s.Curtain + " Open"), s.To);
					Assert.True(GameObject.Find(s.Curtain) == null, s.To);
				}
			}
		}

		[Fact]
		public void Job04_WaitingRoom()
		{
			// Dog is healed before the room loads, so its model is the healed one and tapping it
			// keeps the room.
			Example.Game.Heal("Dog");
			Room();
			foreach (var a in Scenes.Animals)
			{
				Assert.Equal(1, GameObject.Find(a).transform.childCount);
				Assert.Equal(a + (a == "Dog" ? "_healed(Clone)" : "_sick(Clone)"), Look(a));
			}
			TapOn("Dog");   // healed: stays
			Player.Wait(2f);
			Assert.Equal("_CharacterSelect", Application.loadedLevelName);

			// Back held down while Kanin is picked, then let go: ignored.
			var back = Player.Where("Back");
			Player.Down(1, back.x, back.y);
			TapOn("Kanin");
			Player.Up(1);
			Player.Wait(3f);
			Assert.Equal("Heal_Kanin", Application.loadedLevelName);
			Assert.Equal("Kanin", Game_Controller.AnimalBeingHealed);
			Assert.True(Saw("anim Gardin(Clone) Close"));
			// No _Menu scene was reported, so releasing Back after Kanin was picked did not
			// navigate.
			Assert.Equal(0, Count("scene _Menu"));

			foreach (var button in new[] { "Back", "Home" })
			{
				// Each button starts from a freshly loaded room, and each must lead to the menu.
				Room();
				TapOn(button);
				Player.Wait(3f);
				Assert.Equal("_Menu", Application.loadedLevelName);
			}
		}

		[Fact]
		public void Job05_MusicSetting()
		{
			Player.Load();
			Player.Wait(3f);
			var music = GC.Music_SoundSource;
			Assert.True(music.isPlaying);
			Player.Send("MelreDor", "OnSettingsTap");
			Assert.True(SawStart(Act + "showSettings([{\"key\":\"music_enabled\",\"type\":\"toggle\",\"value\":true}"));

			// The preference is changed while paused; the checks after Resume show whether the
			// game applied it.
			Player.Pause();
			Player.Pref("music_enabled", "0");
			Player.Resume();
			Player.Wait(0.1f);
			Assert.False(music.isPlaying);
			TapOn("Play");   // stays off through the switches: the waiting room, a minigame
			Player.Wait(4f);
			TapOn("Kanin");
			Player.Wait(4f);
			Assert.Equal("Heal_Kanin", Application.loadedLevelName);
			Assert.False(music.isPlaying || GC.Music_Intro_SoundSource.isPlaying);

			Reports.Clear();
			Player.Pause();
			Player.Pref("music_enabled", "1");
			Player.Resume();
			Player.Wait(3f);
			// Music turned back on inside a minigame plays the minigame intro first and then the
			// loop, at volume 0.5.
			Assert.True(InOrder("sound MinigameMusicIntro", "sound MinigameMusic"));
			Assert.True(music.isPlaying);
			Assert.Equal(0.5f, music.volume, 3);
		}

		[Fact]
		public void Job06_GameCompleteAndNewDay()
		{
			// Every animal but Cat is healed, so feeding Cat completes the game.
			Example.Game.Heal(Scenes.Animals.Where(a => a != "Cat").ToArray());
			Room();
			TapOn("Cat");
			Player.Wait(3f);
			Player.Load("_Feeding");
			FeedAll();
			Player.Wait(6f);
			Assert.Equal("_CharacterSelect", Application.loadedLevelName);
			Assert.True(Game_Controller.gameIsDone);
			Assert.Equal(GC.EnviroNightColor, Shader.GetGlobalColor("_GlobalColorTint"));
			Assert.True(GameObject.Find("Home") == null);   // the room's home button is hidden
			// Twelve more seconds let the end sequence run before checking that all animals are
			// healed, the camera position and the reset button's entry.
			Player.Wait(12f);
			Assert.Equal(Scenes.Animals.Length, Game_Controller.HealedAnimal.Count(p => p.Value));
			Assert.Equal(-0.82f, Camera.main.transform.position.x, 3);
			Assert.True(Saw("anim ResetFlerp ResetButtonEnter"));

			TapOn("FlerpRestart");
			Player.Wait(8f);
			Assert.False(Game_Controller.gameIsDone);
			Assert.Equal(Scenes.Animals.Length, Game_Controller.HealedAnimal.Count(p => !p.Value));
			foreach (var a in Scenes.Animals)
			{
				Assert.Equal(1, GameObject.Find(a).transform.childCount);
				Assert.Equal(a + "_sick(Clone)", Look(a));
			}
			Assert.Equal(GC.EnviroDayColor, Shader.GetGlobalColor("_GlobalColorTint"));
			Assert.True(GameObject.Find("Home") != null);
			Assert.Equal(1.58f, Camera.main.transform.position.x, 3);
			TapOn("Cat");   // a new day: playable again
			Player.Wait(3f);
			Assert.Equal("Heal_Cat", Application.loadedLevelName);
		}

		[Fact]
		public void Job22_Feeding()
		{
			Room();
			TapOn("Kanin");
			Player.Wait(3f);
			// Kanin was picked, then the feeding scene is loaded directly, so feeding heals Kanin
			// alone.
			Player.Load("_Feeding");
			Reports.Clear();
			FeedAll();
			Assert.Equal(7, Count("sound Bite"));   // a bite a piece (Apple 3, Carrot 4), then each flies in whole
			Assert.True(Game_Controller.HealedAnimal["Kanin"]);
			Assert.Equal(1, Game_Controller.HealedAnimal.Count(p => p.Value));
			Player.Wait(6f);
			// After feeding, the cloud curtain closes, the room loads, and the curtain opens
			// again.
			Assert.True(InOrder("anim CloudGardin(Clone) Close", "scene _CharacterSelect", "anim CloudGardin(Clone) Open"));
			Assert.Equal("Kanin_healed(Clone)", Look("Kanin"));
			Assert.Equal("Cat_sick(Clone)", Look("Cat"));
		}
	}
}
