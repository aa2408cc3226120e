using UnityEngine;

namespace Example
{
	/// <summary>Sets up the stand-in as the device the game ran on, with every scene of the build registered.</summary>
	public static class Game
	{
		/// <summary>The game's bundle id, as src/Resources/ProductList.json lists it.</summary>
		public const string BundleId = "com.draletra.telvelixvet";

		/// <summary>The port of the promo service in the product list (http://127.0.0.1:47615/promo.json).</summary>
		public const int PromoPort = 47615;

		static PromoStandIn.PromoServer promo;

		/// <summary>
		/// A fresh start: the stand-in reset, a 1024x768 Android screen at 160 dpi, preferences kept in `dataDir`, every
		/// scene and the blank prefabs registered, the game's static state cleared; the promo stand-in server runs on its
		/// port unless `promoServer` is false (then the promo service fails to load).
		/// </summary>
		public static void Start(string dataDir, bool promoServer = true)
		{
			System.IO.Directory.CreateDirectory(dataDir);
			Host.DataPath = dataDir;
			Host.Reset();
			Host.SetScreen(1024, 768, 160);
			Host.Platform = RuntimePlatform.Android;
			Host.BundleId = BundleId;
			Scenes.RegisterAll();
			RegisterPrefabs();
			ResetStatics();

			if (promoServer && promo == null)
			{
				try { promo = new PromoStandIn.PromoServer(PromoPort); }
				catch (System.Net.HttpListenerException e)
				{
					// Another run already serves the port (its answers are the same files).
					System.Console.Error.WriteLine("promo stand-in not started on port " + PromoPort + ": " + e.Message);
				}
			}
			else if (!promoServer)
				Stop();
		}

		/// <summary>Stops the promo stand-in server if it runs.</summary>
		public static void Stop()
		{
			if (promo != null)
			{
				promo.Dispose();
				promo = null;
			}
		}

		/// <summary>Heals the listed animals (or every animal of the waiting room when none is given), as if played.</summary>
		public static void Heal(params string[] animals)
		{
			if (animals.Length == 0)
				animals = Scenes.Animals;
			foreach (var a in animals)
				Game_Controller.HealedAnimal[a] = true;
		}

		static void RegisterPrefabs()
		{
			// What MelreDor instantiates for the settings and parents taps; kept across scene loads like an asset.
			var gestures = new GameObject("AK Finger Gestures Initializer");
			Object.DontDestroyOnLoad(gestures);
			Host.RegisterResource("AndroidGestures/AK Finger Gestures Initializer", gestures);
		}

		static void ResetStatics()
		{
			Game_Controller.curLevelIndex = 0;
			Game_Controller.isLoading = false;
			Game_Controller.gameIsDone = false;
			Game_Controller.HealedAnimal.Clear();
			Game_Controller.characterWasSelected = false;
			Game_Controller.newGameStarted = false;
			Game_Controller.AnimalBeingHealed = null;
			Game_Controller.ScreenSizeMultiplier = 0;
			TPackManager.clear();
			PauseHandler.MusicSettingChangeCallback = null;
			VirtualTouch.inputBusy = false;
			VirtualTouch.VTouches = null;
			GUI_Controller.GUIController = null;
			GUI_Controller.GUICamera = null;
			GUI_Button_Back.Instance = null;
			GUI_Button_Home.Instance = null;
			// A quit in an earlier run leaves MelreDor refusing to start again; its setter is protected.
			typeof(MelreDor.Controller).GetProperty("IsQuitting").SetValue(null, false);
		}
	}
}
