/*
 * The jar, a GUI element, publishes its screen box, bug entrance and Animation through statics
 * that Bug reads to detect a drop and aim the flight. OpenJar plays the animation for only 0.05 s.
 * AnimateFinishBurk waits for the finish clip, the sticker clip and one more second.
 */
using UnityEngine;
using System.Collections;

public class Burken : GUI_Element
{

	public Transform BugEnterPos;

	/// <summary>
	/// Set in Start; with several jars, the last one started overwrites these.
	/// </summary>
	public static Vector2 BurkOnScreenPos;
	public static Vector2 BurkOnScreenSize;

	public static Vector3 BurkEntrance;
	public static Animation BurkAnim;

	public Animation StickerAnim;
	public string FinishAnimName;
	
	public AudioClip OpenClip;
	
	protected override void Start ()
	{
		base.Start();

		BurkOnScreenPos = TestPos = onScreenPos;
		BurkOnScreenSize = TestSize = onScreenSize;
		// Touch hits are tested against the box rather than a distance.
		TouchPosTest = BoxTest;
		BurkEntrance = GUIcam.WorldToScreenPoint(BugEnterPos.position);
		BurkAnim = animation;
		
		StartCoroutine(OpenJar());
	}
	
	private IEnumerator OpenJar()
	{
		animation.Play();
		yield return new WaitForSeconds(0.05f);
		animation.Stop();
	}
	
	public void OpenSound()
	{
		if (audio)
		{
			audio.clip = OpenClip;
			audio.Play();
		}
	}
	
	public IEnumerator AnimateFinishBurk()
	{
		StartCoroutine(Sticker());
		yield return new WaitForSeconds(animation[FinishAnimName].length+StickerAnim.clip.length+1);
	}
	
	private IEnumerator Sticker()
	{
		animation.Play(FinishAnimName);
		yield return new WaitForSeconds(animation[FinishAnimName].length);
		
		// The sticker is shown only after the finish clip has played.
		StickerAnim.gameObject.SetActive(true);
	}
}
