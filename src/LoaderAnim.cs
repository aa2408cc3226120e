/*
 * Starts every SpriteAnimsHelper under this object playing when the scene starts.
 */
using UnityEngine;

public class LoaderAnim : MonoBehaviour {

	SpriteAnimsHelper[] LoaderAnims;

	void Start () 
	{
		LoaderAnims = GetComponentsInChildren<SpriteAnimsHelper>();
		foreach(SpriteAnimsHelper helper in LoaderAnims) 
		{
			helper.Play(string.Empty, -1, false);
		}
	}
}
