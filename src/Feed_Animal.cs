using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The animal being fed: bites the food held to its mouth with pauses between bites, takes the last
/// piece in whole, and once every food is eaten marks the animal healed and goes back to the
/// waiting room.
/// </summary>
public class Feed_Animal : MonoBehaviour
{
	public Transform FeedTransform;
	public int biteSize = 1;
	public float biteDelay = 0.5f;
	public float moveToMouthTime = 0.5f;
	public float reachRange = 1.0f;
	public float finishDelay = 1.0f;
	
	private List<Food> foods;
	private List<Food_oldstyle> oldFoods;
	private float nextBiteTime;
	private bool done;
	
	void Start()
	{
		if(FeedTransform == null)
			FeedTransform = transform;
		
		foods = new List<Food>(FindObjectsOfType(typeof(Food)) as Food[]);
		foreach(Food f in foods)
			f.FeedTransform = FeedTransform;
		
		oldFoods = new List<Food_oldstyle>(FindObjectsOfType(typeof(Food_oldstyle)) as Food_oldstyle[]);
		foreach(Food_oldstyle f in oldFoods)
			f.FeedTransform = FeedTransform;
	}
	
	void Update()
	{
		if(done || Time.time < nextBiteTime)
			return;
		
		foreach(Food f in foods)
		{
			if(f != null && f.BeingEaten())
			{
				BiteFood(f);
				nextBiteTime = Time.time + biteDelay;
				return;
			}
		}
		
		foreach(Food_oldstyle f in oldFoods)
		{
			if(f != null && f.foodGrabbed && InReach(f.MyTransform))
			{
				nextBiteTime = Time.time + biteDelay;
				if(f.EatFood(biteSize))
				{
					oldFoods.Remove(f);
					TestAllEaten();
				}
				return;
			}
		}
	}
	
	private void BiteFood(Food f)
	{
		// A one-piece food, or the bite that would finish it, flies into the mouth whole; Food
		// reports back through AteFoodPiece when it arrives.
		if(!f.MaxPiecesNotOne() || f.testFinishFood(biteSize))
		{
			f.MoveToMouth(moveToMouthTime, FeedTransform.position);
			return;
		}
		
		f.EatFood(biteSize);
		
		AudioClip biteSound = f.FetchBiteSound();
		if(biteSound != null && audio != null)
			audio.PlayOneShot(biteSound);
	}
	
	private bool InReach(Transform t)
	{
		if(t == null)
			return false;
		
		Vector2 d = t.position - FeedTransform.position;
		return d.sqrMagnitude <= reachRange * reachRange;
	}
	
	public void AteFoodPiece(Food food)
	{
		if(foods.Remove(food))
			TestAllEaten();
	}
	
	private void TestAllEaten()
	{
		if(done || foods.Count > 0 || oldFoods.Count > 0)
			return;
		
		done = true;
		StartCoroutine(FinishFeeding());
	}
	
	IEnumerator FinishFeeding()
	{
		VirtualTouch.inputBusy = true;
		
		if(!string.IsNullOrEmpty(Game_Controller.AnimalBeingHealed))
			Game_Controller.HealedAnimal[Game_Controller.AnimalBeingHealed] = true;
		
		yield return new WaitForSeconds(finishDelay);
		
		GUI_Controller.SwitchScene("_CharacterSelect", GUI_Controller.TransitionType.Clouds);
	}
}
