/*
 * Drives a touch-scrubbing interaction. An optional InObject first flies to InTransform's pose and
 * is destroyed, and touches are ignored while that runs. Each touch move turns finger travel into
 * moveDist, which subclasses spend on animation progress and which also sets target pitch and
 * volume for ScrubSource; Update eases the source toward those targets. On release, MoveIt decides
 * the outcome: true finishes with the finish clip and CorrectCallback, and false plays the cancel
 * clip. The busy flag gates every touch handler and is also set by subclasses.
 */
using UnityEngine;
using System.Collections;

public class ScrubObject : Touchable_Abstract {
    public delegate void Correct(float waitTime);
    
    public Transform InTransform;
    public Transform InObject;
    public AudioClip InAudioClip;
    public AudioClip[] PickAudioClips;
    public AudioClip FinishAudioClip;
    public AudioClip CancelAudioClip;
    [HideInInspector]
    public bool isPicked;
    public Correct CorrectCallback;
    public float inTime = 1.5f;
    public AudioSource ScrubSource;
    public float ScrubVolumeMultiplier = 1f;
    public float ScrubPitchMultiplier = 1f;
    public float ScrubSourceChangeSpeed = 1f;
    public float inAudioDelay;
    public float scrubMultiplier = 1f;
    public float finishDelay = 1f;
    
    protected bool busy;
    protected bool wentAllTheWay;
    /// <summary>
    /// Scaled finger travel of the latest touch event, read by subclass MoveIt overrides right
    /// after they call the base version.
    /// </summary>
    protected float moveDist;
    private AudioSource MyAudio;
    private Transform MyTransform;
    private Vector3 prevTouchPos;
    private float targetVolume;
    private float targetPitch;
    
    private void Awake () {
        MyTransform = transform;
    }
    protected override void Start () {
        base.Start ();
        
        TouchPosTest = null;
        TouchDepthTest = null;
        
        // Uses an AudioSource on this object or a child, otherwise adds one here so the in, pick,
        // cancel and finish clips have a source.
        MyAudio = GetComponentInChildren<AudioSource>();
        if(MyAudio == null){
            MyAudio = gameObject.AddComponent<AudioSource>();
        }
        if(MyAudio != null){
            MyAudio.clip = InAudioClip;
            MyAudio.PlayDelayed(inAudioDelay);
        }
        // Without an InObject no fly-in runs, so busy stays false from the start and ObjectMovedIn
        // is never called.
        if(InObject != null){
            StartCoroutine(ObjIn());
        }
    }
    
    /// <summary>
    /// The base version returns false, so a release ends in the cancel clip unless a subclass
    /// returns true to signal completion.
    /// </summary>
    protected virtual bool MoveIt(VirtualTouch.VTouch touch) {
        // The screen factor is computed once and shared; dpi 320 on a 1280-pixel-wide screen gives
        // 0.25, so a 100-pixel drag with scrubMultiplier 1 yields moveDist 25.
        if(Game_Controller.ScreenSizeMultiplier == 0){
            Game_Controller.ScreenSizeMultiplier = Screen.dpi / Screen.width;
        }
        moveDist = (touch.position - prevTouchPos).magnitude * scrubMultiplier * Game_Controller.ScreenSizeMultiplier;
        prevTouchPos = touch.position;
        
        if(wentAllTheWay){
            targetPitch = 0;
            targetVolume = 0;
        } else {
            targetPitch = moveDist * ScrubPitchMultiplier;
            targetVolume = moveDist * ScrubVolumeMultiplier;
        }
        return false;
    }
    
    /// <summary>
    /// Moves ScrubSource pitch and volume toward their targets by at most ScrubSourceChangeSpeed
    /// per second without overshooting; with speed 1 and a 0.02 s frame, a pitch of 0.5 heading to
    /// 0 becomes 0.48.
    /// </summary>
    void Update(){
        if(ScrubSource != null){
            if(targetPitch < ScrubSource.pitch){
                ScrubSource.pitch = Mathf.Max(targetPitch, ScrubSource.pitch - ScrubSourceChangeSpeed * Time.deltaTime);
            } else {
                ScrubSource.pitch = Mathf.Min(targetPitch, ScrubSource.pitch + ScrubSourceChangeSpeed * Time.deltaTime);
            }
            if(targetVolume < ScrubSource.volume){
                ScrubSource.volume = Mathf.Max(targetVolume, ScrubSource.volume - ScrubSourceChangeSpeed * Time.deltaTime);
            } else {
                ScrubSource.volume = Mathf.Min(targetVolume, ScrubSource.volume + ScrubSourceChangeSpeed * Time.deltaTime);
            }
        }
    }
    
    protected override void OnTouchBegin (VirtualTouch.VTouch touch) {
        if(busy){
            return;
        }
        isPicked = true;
        prevTouchPos = touch.position;
        
        if(MyAudio != null && PickAudioClips != null && PickAudioClips.Length > 0){
            MyAudio.clip = PickAudioClips[Random.Range( 0, PickAudioClips.Length )];
            MyAudio.Play();
        }
    }
    protected override void OnTouchMove (VirtualTouch.VTouch touch) {
        if(busy){
            return;
        }
        MoveIt(touch);
    }
    protected override void OnTouchFinish (VirtualTouch.VTouch touch) {
        if(busy){
            return;
        }
        isPicked = false;
        // The release position goes through MoveIt too, so the last stretch of travel counts
        // toward completion.
        if(MoveIt(touch)){
            FinishThis();
        } else {
            if(MyAudio != null){
                MyAudio.clip = CancelAudioClip;
                MyAudio.Play();
            }
        }
        // Silences the scrub sound on every release that gets past the busy check, finished or
        // not.
        targetPitch = 0;
        targetVolume = 0;
    }
    
    IEnumerator ObjIn () {
        busy = true;
        
        // Move stuff:
        Vector3 startPos = InObject.position;
        Quaternion startRot = InObject.rotation;
        
        float startTime = Time.time;
        float dt = 0;
        float p = 0;
        // p is clamped to 1 so the last frame lands exactly on InTransform's pose and the loop
        // ends.
        while(p < 1){
            dt = Time.time - startTime;
            p = (float)Cubic.EaseOut(dt, 0, 1, inTime);
            p = Mathf.Min(1, p);
            
            InObject.position = Vector3.Lerp(startPos, InTransform.position, p);
            InObject.rotation = Quaternion.Lerp(startRot, InTransform.rotation, p);
            
            yield return null;
        }
        busy = false;
        Destroy(InObject.gameObject);
        ObjectMovedIn();
    }
    public virtual void ObjectMovedIn(){
        
    }
    
    public void FinishThis(){
        // busy is set so later touch events return early.
        busy = true;
        if(ScrubSource != null){
            targetPitch = 0;
            targetVolume = 0;
            ScrubSource.volume = 0;
        }
        if(MyAudio != null){
            MyAudio.clip = FinishAudioClip;
            MyAudio.Play();
        }
        if(CorrectCallback != null){
            CorrectCallback(finishDelay);
        }
    }
}
