using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>GUI_Controller's music choices on scene switches and on the music setting, and the Clouds end check.</summary>
	public class MusicRules : World
	{
		static AudioSource Music { get { return GUI_Controller.GUIController.Music_SoundSource; } }

		/// <summary>Starts a curtain switch; the music's volume halfway through the close, then the switch ends.</summary>
		float Curtain(string scene, bool force = false)
		{
			Reports.Clear();
			GUI_Controller.SwitchScene(scene, GUI_Controller.TransitionType.Curtain, force);
			Player.Wait(0.5f);
			float halfway = Music.volume;
			Player.Wait(5f);
			return halfway;
		}

		[Fact]
		public void SwitchFadesMusic_ByTargetSceneLevelAndForce()
		{
			Player.Load("_CharacterSelect");
			Player.Wait(3f);
			Assert.Equal(0.5f, Music.volume, 3);

			// From the waiting room (level 3): fades out, and in with the minigame music's intro.
			Assert.True(Curtain("Heal_Worm") < 0.4f);
			Assert.True(Saw("sound MinigameMusicIntro"));
			Assert.True(Saw("sound MinigameMusic"));

			// Minigame to minigame: kept through the close, muted, not faded in again.
			Assert.Equal(0.5f, Curtain("_Feeding"), 3);
			Assert.False(SawStart("sound MinigameMusic") || Saw("sound WaitingRoomMusic"));
			Assert.Equal(0f, Music.volume);

			// Forced: faded in all the same.
			Curtain("Heal_Worm", true);
			Assert.True(Saw("sound MinigameMusicIntro"));

			// Minigame to the waiting room: fades out, and in with the waiting room music.
			Assert.True(Curtain("_CharacterSelect") < 0.4f);
			Assert.True(Saw("sound WaitingRoomMusic"));
			Assert.False(SawStart("sound MinigameMusic"));
		}

		void SetMusic(string on)
		{
			Reports.Clear();
			Player.Pref("music_enabled", on);
			Player.Pause();
			Player.Resume();
			Player.Wait(0.1f);
		}

		[Fact]
		public void MusicSetting_OffStops_OnPlaysTheLevelsMusic()
		{
			Player.Load("_CharacterSelect");
			Player.Wait(3f);
			SetMusic("0");
			Assert.False(Music.isPlaying);
			SetMusic("1");
			Assert.True(Saw("sound WaitingRoomMusic"));
			SetMusic("1");   // unchanged: left alone
			Assert.False(Saw("sound WaitingRoomMusic"));

			Player.Load("Heal_Worm");
			SetMusic("0");
			Assert.False(Music.isPlaying);
			SetMusic("1");
			Assert.True(Saw("sound MinigameMusic"));
			Assert.False(Saw("sound WaitingRoomMusic"));
		}

		void Clouds()
		{
			Reports.Clear();
			GUI_Controller.SwitchScene("_CharacterSelect", GUI_Controller.TransitionType.Clouds);
			Player.Wait(5f);
		}

		[Fact]
		public void Clouds_GameIsDoneOnlyWhenEveryAnimalIsHealed_OrForced()
		{
			Player.Pref("music_enabled", "0");
			Player.Load("_Feeding");
			Game_Controller.HealedAnimal["Cat"] = true;
			Game_Controller.HealedAnimal["Dog"] = false;
			Clouds();
			Assert.False(Game_Controller.gameIsDone);
			Assert.False(Saw("sound Snore"));

			Example.Game.Heal();   // every animal of the waiting room
			Clouds();
			Assert.True(Game_Controller.gameIsDone);
			Assert.True(Saw("sound Snore"));   // the night's snore plays with the music off

			Game_Controller.gameIsDone = false;
			Game_Controller.HealedAnimal["Dog"] = false;
			GUI_Controller.GUIController.forceFinishGame = true;
			Clouds();
			Assert.True(Game_Controller.gameIsDone);
		}
	}
}
