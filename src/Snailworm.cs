/*
 * Lets the player drag a snail on a spring toward a goal. A touch creates or moves a kinematic
 * anchor joined to the snail's body by a SpringJoint2D, and release detaches it. FixedUpdate
 * watches the distance to MoveToTransform; once the snail is close enough, a coroutine eases it
 * onto FinishTransform, plays a correct clip, calls CorrectCallback and then crawls it left
 * without end. Idle animations cycle in coroutines and switch once to a turned set on the first
 * collision or touch. After the snap, busy blocks touch handling and the distance check.
 */
using UnityEngine;
using System.Collections;

public class Snailworm : Touchable_Abstract {
    public delegate void Correct(float waitTime);
    
    public AudioClip[] PickAudioClips;
    public AudioClip[] CorrectAudioClips;
    
    public Transform MoveToTransform;
    public Transform FinishTransform;
    private GameObject animal;
    private Transform MyTransform;
    private AudioSource MyAudio;
    private Rigidbody2D myRB2D;
    private Transform springT;
    private SpringJoint2D mySpring;
    public float sizeToPick = 1;
    public float correctDelay = 0.5f;
    public float freeDrag = 6;
    public float grabbedDrag = 2;
    private bool busy;
    private bool isPicked;
    private SpriteAnimsHelper MyAnim;
    private bool hasTurned;

    public Correct CorrectCallback;
    
    private void Awake () {
        MyTransform = transform;
        myRB2D = rigidbody2D;
    }
    protected override void Start () {
        base.Start ();
        
        animal = GameObject.Find("snigel");
        
        // Size to pick
        Vector3 startPos = Camera.main.ScreenToWorldPoint(Vector3.zero);
        float pixelDist = Camera.main.WorldToScreenPoint(startPos + sizeToPick * Vector3.right).x;
        TestDistSqr = pixelDist * pixelDist;
        
        TouchDepthTest = null;
        MyAudio = GetComponentInChildren<AudioSource>();
        MyAnim = GetComponentInChildren<SpriteAnimsHelper>();
        
        myRB2D.drag = freeDrag;
        // Started by name so that StopCoroutine with the same string can end it later.
        StartCoroutine("RegularIdle");
    }
    
    IEnumerator RegularIdle () {
        yield return new WaitForSeconds(Random.Range(0f, 2.5f));
        float rand;
        while(true){
            // Gives roughly 40% Blink, 30% Idle0 and 30% Idle1, each followed by its own length
            // plus up to 2.5 s.
            rand = Random.value;
            if(rand > 0.6f){
                MyAnim.Play("Blink");
            } else if(rand > 0.3f){
                MyAnim.Play("Idle0");
            } else {
                MyAnim.Play("Idle1");
            }
            yield return new WaitForSeconds(MyAnim.GetLengthSeconds() + Random.Range(0f, 2.5f));
        }
    }

    IEnumerator TurnedIdle (float waitTime) {
        yield return new WaitForSeconds(waitTime);
        while(true){
            MyAnim.Play("TurnBlink");
            yield return new WaitForSeconds(MyAnim.GetLengthSeconds() + Random.Range(0f, 2.5f));
        }
    }

    /// <summary>
    /// The turn happens at most once, from either this collision or the first touch.
    /// </summary>
    void OnCollisionEnter2D(){
        if(hasTurned){
            return;
        }
        hasTurned = true;
        MyAnim.Play("Turn");
        StopCoroutine("RegularIdle");
        StartCoroutine("TurnedIdle", MyAnim.GetLengthSeconds());
    }
    
    protected override void OnTouchBegin (VirtualTouch.VTouch touch) {
        if(busy){
            return;
        }
        isPicked = true;
        
        // The anchor object is built on the first touch and reused afterwards. Adding a
        // SpringJoint2D also brings a Rigidbody2D, which is set kinematic so the finger position
        // drives it rather than physics.
        if(springT == null){
            GameObject springGo = new GameObject("springObj");
            springT = springGo.transform;
            
            mySpring = springGo.AddComponent<SpringJoint2D>();
            mySpring.anchor = Vector2.zero;
            mySpring.connectedAnchor = Vector2.zero;
            mySpring.distance = 0f; // Distance at which the spring tries to stay
            mySpring.dampingRatio = 0.25f; // Closer to 0 == bouncier
            mySpring.frequency = 2.1f;
            springGo.rigidbody2D.isKinematic = true;
        }
        
        mySpring.connectedBody = myRB2D;
        // Drag is lowered while held and restored to freeDrag on release.
        myRB2D.drag = grabbedDrag;
        
        Vector3 pos = Camera.main.ScreenToWorldPoint(touch.position);
        pos.z = TestDepth;
        springT.position = pos;
        
        if(MyAudio != null && PickAudioClips != null && PickAudioClips.Length > 0){
            MyAudio.clip = PickAudioClips[Random.Range( 0, PickAudioClips.Length )];
            MyAudio.Play();
        }

        if(hasTurned){
            return;
        }
        hasTurned = true;
        MyAnim.Play("Turn");
        StopCoroutine("RegularIdle");
        StartCoroutine("TurnedIdle", MyAnim.GetLengthSeconds());
    }
    protected override void OnTouchMove (VirtualTouch.VTouch touch) {
        if(busy){
            return;
        }
        Vector3 pos = Camera.main.ScreenToWorldPoint(touch.position);
        pos.z = TestDepth;
        springT.position = pos;
    }
    protected override void OnTouchFinish (VirtualTouch.VTouch touch) {
        if(busy){
            return;
        }
        // Only the connection is removed; the anchor object stays for the next touch.
        mySpring.connectedBody = null;
        myRB2D.drag = freeDrag;
        isPicked = false;
    }
    
    IEnumerator MoveToGoalPos () {
        isPicked = false;
        // busy is set before the first yield, so the FixedUpdate check stops restarting this
        // coroutine.
        busy = true;
        if(mySpring){
            mySpring.connectedBody = null;
        }
        
        // Kinematic mode keeps physics from acting against the scripted move.
        myRB2D.isKinematic = true;
        
        Vector3 startPos = MyTransform.position;
        Quaternion startRot = MyTransform.rotation;
        
        float startTime = Time.time;
        float dt = 0;
        float p = 0;
        StopCoroutine("RegularIdle");
        StopCoroutine("TurnedIdle");
        MyAnim.Play("Fall");
        animal.animation.CrossFade("snigelMinigameInteract", 0.2f);
        animal.animation.CrossFadeQueued("snigelMinigameIdle", 0.3f, QueueMode.CompleteOthers);
        // The snap takes half the Fall animation's length.
        float waitTime = MyAnim.GetLengthSeconds() * 0.5f;
        while(p < 1){
            dt = Time.time - startTime;
            p = (float)Cubic.EaseIn(dt, 0, 1, waitTime);
            p = Mathf.Min(1, p);
            
            MyTransform.position = Vector3.Lerp(startPos, FinishTransform.position, p);
            MyTransform.rotation = Quaternion.Lerp(startRot, FinishTransform.rotation, p);
            
            yield return null;
        }
        if(MyAudio != null && CorrectAudioClips != null && CorrectAudioClips.Length > 0){
            MyAudio.clip = CorrectAudioClips[Random.Range( 0, CorrectAudioClips.Length )];
            MyAudio.Play();
        }
        float finishDelay = correctDelay;
        if(CorrectCallback != null){
            CorrectCallback(finishDelay);
        }

        // After a second the snail crawls left at 1.25 units per second indefinitely; busy stays
        // set, so it ignores touches from here on.
        yield return new WaitForSeconds(1f);
        MyAnim.Play("Crawl");
        while(true){
            MyTransform.position += Vector3.right * -1.25f * Time.deltaTime;
            yield return null;
        }
    }
    
    private void FixedUpdate () {
        if(busy){
            return;
        }
        Vector3 pos = MyTransform.position;
        Vector3 goal = MoveToTransform.position;
        // Matching z makes the check use only x and y; with sizeToPick 1, an offset of (0.6, 0.7)
        // gives 0.85, which is within range.
        pos.z = goal.z;
        
        float distance = (pos - goal).sqrMagnitude;
        if(distance <= sizeToPick * sizeToPick){
            StartCoroutine(MoveToGoalPos());
        }
    }
    protected override void MyTouchTest (VirtualTouch.VTouch touch) {
        // TestPos is refreshed from the snail's current position because physics and dragging keep
        // moving it.
        TestPos = Camera.main.WorldToScreenPoint(MyTransform.position);
        base.MyTouchTest (touch);
    }
}
