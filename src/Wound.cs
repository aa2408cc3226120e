using UnityEngine;

/// <summary>
/// The cat's wound: each drop that hits it heals it a step, shown on its sprite animation.
/// </summary>
public class Wound : MonoBehaviour
{
	public delegate bool Correct();
	public Correct CorrectCallback;
	
	public delegate void FirstHit();
	public FirstHit FirstHitCallback;
	
	public int hitsToHeal = 5;
	
	private int hits;
	private SpriteAnimsHelper MySpriteAnim;
	
	void Start()
	{
		MySpriteAnim = GetComponentInChildren<SpriteAnimsHelper>();
	}
	
	public void HitMe()
	{
		// Once healed, further drops change nothing.
		if(hits >= hitsToHeal)
			return;
		
		++hits;
		
		if(hits == 1 && FirstHitCallback != null)
			FirstHitCallback();
		
		if(MySpriteAnim)
			MySpriteAnim.ShowFramePercent((float)hits / hitsToHeal, true);
		
		if(hits >= hitsToHeal && CorrectCallback != null)
			CorrectCallback();
	}
}
