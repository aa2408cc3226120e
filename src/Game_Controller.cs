using System.Collections.Generic;

/// <summary>
/// Game state kept across scenes.
/// </summary>
public static class Game_Controller
{
	//build index of the scene a switch started from
	public static int curLevelIndex = 0;
	//set while a scene switch or a reset is loading
	public static bool isLoading = false;
	//set when every animal is healed
	public static bool gameIsDone = false;
	//animal name -> healed
	public static Dictionary<string, bool> HealedAnimal = new Dictionary<string, bool>();
	//set once an animal is picked in the waiting room, until the switch ends
	public static bool characterWasSelected = false;
	public static bool newGameStarted = false;
	//dpi over screen width, measured on first use when 0
	public static float ScreenSizeMultiplier = 0;
	//the animal whose minigame is running
	public static string AnimalBeingHealed;
}
