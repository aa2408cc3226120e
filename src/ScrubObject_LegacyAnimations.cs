/*
 * Advances through a chain of legacy animation steps by scrubbing. Scrubbed distance sets the
 * playback time of the current step's clip, and a finished step is swapped for its static
 * counterpart before the next one is shown.
 */
using UnityEngine;
using System.Collections;

public class ScrubObject_LegacyAnimations : ScrubObject {
    public Animation[] AnimationSteps;
    public GameObject[] StaticSteps;
    
    private float currentDist;
    private int StepIndex;
    
    protected override void Start () {
        base.Start ();
    }
    
    protected override bool MoveIt (VirtualTouch.VTouch touch) {
        base.MoveIt(touch);
        
        // With all steps done, every further move reports completion, so the next release finishes
        // the scrub.
        if(StepIndex == AnimationSteps.Length){
            wentAllTheWay = true;
            return true;
        }
        
        currentDist += moveDist;
        
        AnimationSteps[StepIndex]["Take 001"].time = currentDist;
        
        float animLength = AnimationSteps[StepIndex]["Take 001"].length;
        
        // Leftover distance carries into the next step; for a 2-second clip, 1.8 plus a move of
        // 0.5 completes it and leaves 0.3.
        if(currentDist >= animLength){
            StaticSteps[StepIndex].SetActive(true);
            AnimationSteps[StepIndex].gameObject.SetActive(false);
            StepIndex ++;
            currentDist -= animLength;
            if(StepIndex < AnimationSteps.Length){
                AnimationSteps[StepIndex].gameObject.SetActive(true);
                // Zero speed stops the clip from playing by itself, so only scrubbing moves its
                // time.
                foreach(AnimationState state in AnimationSteps[StepIndex]){
                    state.speed = 0;
                }
            } else {
                wentAllTheWay = true;
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Keeps touches blocked until the frame after the fly-in ends.
    /// </summary>
    public override void ObjectMovedIn(){
        busy = true;
        StartCoroutine(Init());
    }
    
    IEnumerator Init () {
        yield return null;
        busy = false;
    }
}
