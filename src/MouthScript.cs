using UnityEngine;
using System.Collections;

/// <summary>
/// Feeds the animal when a food's root object enters or leaves this zone, or by polling overlap
/// when this object has no 2D collider.
/// </summary>
public class MouthScript : MonoBehaviour {

	private Food[]			MyFoods;
	private Vector3			myPos;
	private float			checkSpeed = 0.15f;

	void Start()
	{
		MyFoods = FindObjectsOfType(typeof(Food)) as Food[];
		myPos = transform.position;

		if(!collider2D && MyFoods.Length > 0)
		{
			// Spreads one sweep over the whole list: with 3 foods each check waits 0.05s, so a
			// full pass still takes about 0.15s.
			checkSpeed /= MyFoods.Length;
			StartCoroutine(CheckFoodsNoTrigger());
		}
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		Transform collTrans = coll.transform;
		while(collTrans.parent != null) // get root, in case we collided with a child in the food hierarchy
		{
			collTrans = collTrans.parent;
		}

		for(int f = 0; f < MyFoods.Length; f++)
		{
			if(MyFoods[f] != null)
			{
				if(collTrans == MyFoods[f].MyTransform) // foodsComponent is parent of what we hit
				{
					// Foods that need holding only count while grabbed; the rest count on any
					// contact.
					if((MyFoods[f].NeedToHoldForFeed && MyFoods[f].foodGrabbed) || !MyFoods[f].NeedToHoldForFeed)
					{
						MyFoods[f].SetEating(true);
						break;
					}
				}
			}
		}
	}

	void OnTriggerExit2D(Collider2D coll)
	{
		Transform collTrans = coll.transform;
		while(collTrans.parent != null) // get root, in case we collided with a child in the food hierarchy
		{
			collTrans = collTrans.parent;
		}

		for(int f = 0; f < MyFoods.Length; f++)
		{
			if(MyFoods[f] != null)
			{
				if(collTrans == MyFoods[f].MyTransform) // foodsComponent is parent of what we hit
				{
					if((MyFoods[f].NeedToHoldForFeed && MyFoods[f].foodGrabbed) || !MyFoods[f].NeedToHoldForFeed)
					{
						MyFoods[f].SetEating(false);
						break;
					}
				}
			}
		}
	}

	IEnumerator CheckFoodsNoTrigger()
	{
		while(true)
		{
			for(int i = 0; i < MyFoods.Length; i++)
			{
				if(MyFoods[i] != null && MyFoods[i].curCollider != null)
				{
					// Only this object's start position is tested, so moving the mouth after Start
					// has no effect here.
					if(MyFoods[i].curCollider.OverlapPoint(myPos))
					{
						MyFoods[i].SetEating(true);
					}
					else
					{
						MyFoods[i].SetEating(false);
					}
				}

				// Waits after every food, not after every pass, so the loop yields even when every
				// entry is null.
				yield return new WaitForSeconds(checkSpeed);
			}
		}
	}
}
