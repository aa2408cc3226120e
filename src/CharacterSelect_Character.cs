using UnityEngine;

/// <summary>
/// One animal in the waiting room: spawns its sick or healed look as its first child, and a tap on
/// the sick one opens its minigame.
/// </summary>
public class CharacterSelect_Character : Touchable_Abstract
{
	public string AnimalName;
	public string MinigameScene;
	public GameObject SickPrefab;
	public GameObject HealedPrefab;
	
	protected override void Start()
	{
		base.Start();
		
		// Hit by the animal's own collider, so the test follows the camera as it pans.
		TestCollider = collider2D;
		TouchPosTest = Collider2DTest;
	}
	
	public void SpawnMyAnimal()
	{
		if(!Game_Controller.HealedAnimal.ContainsKey(AnimalName))
			Game_Controller.HealedAnimal.Add(AnimalName, false);
		
		GameObject prefab = Game_Controller.HealedAnimal[AnimalName] ? HealedPrefab : SickPrefab;
		if(prefab == null)
			return;
		
		GameObject animal = Instantiate(prefab, transform.position, transform.rotation) as GameObject;
		animal.transform.parent = transform;
	}
	
	protected override void OnTouchFinish(VirtualTouch.VTouch touch)
	{
		if(Game_Controller.isLoading || Game_Controller.characterWasSelected)
			return;
		
		// Healed animals stay in the room; only a sick one (or one not spawned yet) is picked.
		bool healed;
		if(Game_Controller.HealedAnimal.TryGetValue(AnimalName, out healed) && healed)
			return;
		
		Game_Controller.characterWasSelected = true;
		Game_Controller.AnimalBeingHealed = AnimalName;
		GUI_Controller.SwitchScene(MinigameScene, GUI_Controller.TransitionType.Curtain);
	}
}
