/*
 * Turns a tap on the toothpaste button into a one-shot sequence. The tube mesh swaps to its
 * squeezed form and the paste sprite detaches and plays. After that animation plus 1.25 s, the
 * sprite and button are destroyed and the interactive toothbrush is enabled where the GUI
 * toothbrush shows on screen. Releasing schedules a separate away sound.
 */
using UnityEngine;
using System.Collections;

public class ToothPasteButton : GUI_Button_Abstract {
    public GameObject interactiveToothbrush;
    public Transform GUIToothBrush;
    public Mesh SqueezedMesh;
    public MeshFilter ToothPasteMF;
    public AudioClip AwayAudioClip;
    public float awayAudioDelay;
    
    private SpriteAnimsHelper MySpriteAnim;
    private bool busy;
    
    protected override void Start () {
        base.Start ();
        MySpriteAnim = GetComponentInChildren<SpriteAnimsHelper>();
        if(!MySpriteAnim){
            Debug.LogError("No toothpaste!");
        }
    }
    
    protected override void NotifyTouchBegin(){
        if(busy){
            return;
        }
        // busy is never cleared, since the button destroys itself at the end of the sequence.
        busy = true;
        if(ToothPasteMF){
            ToothPasteMF.mesh = SqueezedMesh;
        }
        if(audio != null){
            audio.Play();
        }
        // Unparenting keeps the sprite at its world position while it is reset upright.
        MySpriteAnim.transform.parent = null;
        MySpriteAnim.transform.rotation = Quaternion.identity;
        MySpriteAnim.Play("Toothpaste");
        StartCoroutine(KillToothPasteTube(MySpriteAnim.GetLengthSeconds()));
    }
    IEnumerator KillToothPasteTube(float waitTime){
        yield return new WaitForSeconds(waitTime + 1.25f);
        Destroy(MySpriteAnim.gameObject);
        // Enable interactive toothbrush
        interactiveToothbrush.SetActive(true);
        // Maps the GUI toothbrush from the GUI camera's world into the main camera's world through
        // a shared screen position, then fixes its depth.
        Vector3 pos = GUIcam.WorldToScreenPoint(GUIToothBrush.position);
        pos = Camera.main.ScreenToWorldPoint(pos);
        pos.z = -2.5f;
        interactiveToothbrush.transform.position = pos;
        Destroy(gameObject);
    }
    
    protected override void NotifyTouchFinish () {
        StartCoroutine(AwaySoundDelayed(awayAudioDelay));
    }
    
    /// <summary>
    /// If the button is destroyed before the delay ends, this coroutine stops with it and the clip
    /// does not play.
    /// </summary>
    IEnumerator AwaySoundDelayed (float waitTime) {
        yield return new WaitForSeconds(waitTime);
        MyAudio.clip = AwayAudioClip;
        MyAudio.Play();
    }
    void LateUpdate () {
        UpdateScreenPosFromWorld();
    }
}
