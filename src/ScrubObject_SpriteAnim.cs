/*
 * Maps scrubbing onto frames of a sprite animation that stays hidden until the fly-in ends, then
 * plays Start and switches to Full. Accumulated distance counts frames from Full's first frame,
 * with an extra callback once half the frames are passed.
 */
using UnityEngine;
using System.Collections;

public class ScrubObject_SpriteAnim : ScrubObject {
    public delegate void Halfway(float waitTime);
    public Halfway HalfwayCallback;
    
    private SpriteAnimsHelper MySpriteAnim;
    private int frames;
    private int startFrame;
    private float currentFrame;
    private bool wentHalfWay;
    
    protected override void Start () {
        base.Start ();
        MySpriteAnim = GetComponentInChildren<SpriteAnimsHelper>();
        MySpriteAnim.gameObject.SetActive(false);
    }
    
    protected override bool MoveIt (VirtualTouch.VTouch touch) {
        base.MoveIt(touch);
        
        currentFrame += moveDist;
        int intFrame = (int)currentFrame;
        // With 20 frames starting at 40, a total of 7.6 shows frame 47, and reaching 20 pins frame
        // 59 and reports completion.
        if(intFrame >= frames){
            MySpriteAnim.SetFrame(startFrame + frames - 1);
            wentAllTheWay = true;
            return true;
        } else {
            MySpriteAnim.SetFrame(startFrame + intFrame);
        }
        
        // Do a special callback for the toothbrush that we skipped partway thru brushing
        if(!wentHalfWay && intFrame >= frames / 2 && HalfwayCallback != null){
            wentHalfWay = true;
            HalfwayCallback(0f);
        }
        return false;
    }
    
    public override void ObjectMovedIn(){
        MySpriteAnim.gameObject.SetActive(true);
        MySpriteAnim.Play("Start");
        busy = true;
        // Touches stay blocked for the length of the Start animation, until frames and startFrame
        // are known.
        StartCoroutine(Init(MySpriteAnim.GetLengthSeconds()));
    }
    
    IEnumerator Init (float waitTime) {
        yield return new WaitForSeconds(waitTime);
        MySpriteAnim.SetAnimation("Full", false, false);
        frames = MySpriteAnim.GetLengthFrames();
        startFrame = MySpriteAnim.GetCurrentFrame();
        busy = false;
    }
}
