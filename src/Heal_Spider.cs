/*
 * Counts down a set of Eye objects found in the scene: each eye's correct callback decrements
 * eyesAmount and plays the spider head's interact animation. When the count reaches zero, the
 * flask is told to finish. Grabbing or releasing the flask is relayed to every eye.
 */
using UnityEngine;
using System.Collections;

public class Heal_Spider : MonoBehaviour {

	FlaskNew MyFlask;
	
	Eye[] eyes;
	
	[HideInInspector]
	public int eyesAmount;
	
	GameObject animal;



	// Use this for initialization
	void Start () {
		animal = GameObject.Find("SpiderHead");
		MyFlask = FindObjectOfType(typeof(FlaskNew)) as FlaskNew;
		MyFlask.GrabCallback += GrabbedFlask;
		
		eyes = FindObjectsOfType(typeof(Eye)) as Eye[];
		foreach(Eye curEye in eyes){
			curEye.CorrectCallback += EyesCorrect;
			curEye.FlaskTransform = MyFlask.transform;
		}
		eyesAmount = eyes.Length;
	}
	
	
	bool EyesCorrect(){
		eyesAmount--;
		animal.animation.CrossFade("spindelMinigameInteract", 0.1f);
		animal.animation.CrossFadeQueued("spindelMinigameIdle", 0.2f);
		if(eyesAmount <= 0){
			MyFlask.FinishThis();
			// Returns true only for the eye that brings the count to zero or below.
			return true;
		}
		return false;
	}
	
	
	void GrabbedFlask(bool isGrabbed){
		foreach(Eye curEye in eyes){
			curEye.HoldingFlask(isGrabbed);
		}
	}
	
	
	public void Finish (float waitTime){
		foreach(Eye curEye in eyes){
			curEye.Finish(waitTime);
		}
		StartCoroutine(FinishIE(waitTime));
	}
	
	IEnumerator FinishIE(float waitTime){
		VirtualTouch.inputBusy = true;
		
		if(audio){
			audio.PlayDelayed(waitTime);
		}
		// Leaves two seconds after the delayed audio start before changing scene.
		yield return new WaitForSeconds(waitTime + 2f);
		
		GUI_Controller.SwitchScene("_Feeding", GUI_Controller.TransitionType.Stars);
	}
}
