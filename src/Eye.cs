/*
 * Drives an eye model: the iris drifts toward a held flask, animation states switch between tired
 * and open, and the vertex colour fades to black once the eye is healed. Start tints every vertex
 * NotHealedColor and begins the tired state. HoldingFlask and HitMe change state by stopping all
 * five name-started animation coroutines before starting one, so only one state loop runs at a
 * time. Finish plays a close-then-open sequence and makes later HoldingFlask calls return early.
 */
using System.Collections;
using UnityEngine;

public class Eye : MonoBehaviour {
	
	public float		parallaxSpeed		= 7.0f;
	public float		parallaxMultiplier	= 0.01f;
	public float		parallaxMaxDist		= 1.0f;
	public Color		NotHealedColor;
	
	private Animation	MyAnim;
	private bool		isHealed;
	private bool		isGrabbed;
	private bool		busy;
	private Transform	IrisTransform;
	private Vector3		targPos;
	private Vector3		savePos;
	private float		pmdSqr;
	private MeshRenderer	MyMR;
	private Mesh			MyMesh;
	[HideInInspector]
	public	Transform	FlaskTransform;
		
	public	delegate	bool	Correct();
	public	Correct		CorrectCallback;
	
	void Start () {
		MyMR = GetComponentInChildren<MeshRenderer>();
		MeshFilter mf = MyMR.GetComponent<MeshFilter>();
		// MeshFilter.mesh gives this renderer its own mesh instance, so recolouring vertices does
		// not affect other eyes sharing the asset.
		MyMesh = mf.mesh;
		
		Color[] vertColors = MyMesh.colors;
		for(int i = 0; i < MyMesh.vertexCount; ++i)
			vertColors[i] = NotHealedColor;
		
		MyMesh.colors = vertColors;
		
		IrisTransform = MyMR.transform;
		savePos = IrisTransform.position;
		
		targPos = savePos;
		// Stored squared so Update can compare against sqrMagnitude without a square root.
		pmdSqr = parallaxMaxDist * parallaxMaxDist;
		MyAnim = GetComponentInChildren<Animation>();
		StartCoroutine("GoToTired");
	}
	
	public bool HitMe() {
		if(collider2D)
			Destroy(collider2D);
		
		isHealed = true;
		
		StopCoroutine("GoToTired");
		StopCoroutine("TiredBlink");
		StopCoroutine("GoToOpen");
		StopCoroutine("OpenBlink");
		StopCoroutine("OpenToOpen");
		
		StartCoroutine("OpenToOpen");
		StartCoroutine(HealEyeColor());
		
		// Returns false when no callback is assigned; otherwise it returns whatever the callback
		// reports.
		return CorrectCallback != null && CorrectCallback.Invoke();
	}
	
	void Update() {
		if(isGrabbed) {
			Vector3 flaskPos = FlaskTransform.position;
			float z = savePos.z;
			flaskPos.z = z;
			
			// The iris moves a small fraction of the way toward the flask in the iris plane: with
			// savePos at the origin and multiplier 0.01, a flask at x=50 gives an offset of 0.5,
			// while one at x=200 gives 2.0, which the check below clamps to 1.0.
			targPos = savePos + (flaskPos - savePos) * parallaxMultiplier;
			
			float sqrMagnitude = (targPos - savePos).sqrMagnitude;
			if(sqrMagnitude > pmdSqr)
			{
				Vector3 norm = (targPos - savePos).normalized;
				targPos = savePos + (norm * parallaxMaxDist);
			}
		}
		
		// Moves a fixed share of the remaining gap each frame, about 7/60 ≈ 0.12 at 60 fps, so the
		// iris eases toward its target.
		IrisTransform.position = Vector3.Lerp(IrisTransform.position, targPos, parallaxSpeed * Time.deltaTime);
	}
	
	public void Finish(float waitTime) {
		// Nothing here resets busy, so HoldingFlask is ignored from now on.
		busy = true;
		
		StopCoroutine("GoToTired");
		StopCoroutine("TiredBlink");
		StopCoroutine("GoToOpen");
		StopCoroutine("OpenBlink");
		StopCoroutine("OpenToOpen");
		
		StartCoroutine(FinishIE(waitTime));
	}
	
	IEnumerator FinishIE(float waitTime) {
		MyAnim.Play("Close");
		yield return new WaitForSeconds(waitTime);
		MyAnim.Play("Open");
	}

	public void HoldingFlask(bool newGrabbed) {
		if(busy)
			return;
		
		isGrabbed = newGrabbed;
		if(isGrabbed) {
			if(!isHealed) { //change TO Goto Open
				StopCoroutine("GoToTired");
				StopCoroutine("TiredBlink");
				StopCoroutine("GoToOpen");
				StopCoroutine("OpenBlink");
				StopCoroutine("OpenToOpen");
				
				StartCoroutine("GoToOpen");
			} else {
				StopCoroutine("GoToTired");
				StopCoroutine("TiredBlink");
				StopCoroutine("GoToOpen");
				StopCoroutine("OpenBlink");
				StopCoroutine("OpenToOpen");
				
				StartCoroutine("OpenToOpen");
			}
		} else {			
			if(!isHealed) {
				StopCoroutine("GoToTired");
				StopCoroutine("TiredBlink");
				StopCoroutine("GoToOpen");
				StopCoroutine("OpenBlink");
				StopCoroutine("OpenToOpen");
				
				StartCoroutine("GoToTired");
			} else {
				StopCoroutine("GoToTired");
				StopCoroutine("TiredBlink");
				StopCoroutine("GoToOpen");
				StopCoroutine("OpenBlink");
				StopCoroutine("OpenToOpen");
				
				StartCoroutine("OpenToOpen");
			}
			
			// Releasing the flask sends the iris back to its resting position.
			targPos = savePos;
		}
	}
	
	IEnumerator GoToTired() {
		MyAnim.Play("OpenToTired");
		
		yield return new WaitForSeconds(MyAnim.clip.length);
		StartCoroutine("TiredBlink");
	}
	
	IEnumerator TiredBlink() {
		while(true) {
			// Runs until it is stopped by name, blinking after a random pause of 0.5 to 3 seconds.
			yield return new WaitForSeconds(Random.Range(0.5f, 3.0f));
			MyAnim.Play("TiredBlink");
		}
	}
	
	IEnumerator GoToOpen() {
		MyAnim.Play("TiredToOpen");
		
		yield return new WaitForSeconds(MyAnim.clip.length);
		StartCoroutine("OpenBlink");
	}
	
	IEnumerator OpenToOpen() {
		MyAnim.Play("OpenBlink");
		
		yield return new WaitForSeconds(MyAnim.clip.length);
		StartCoroutine("OpenBlink");
	}
	
	IEnumerator OpenBlink() {
		while(true) {
			yield return new WaitForSeconds(Random.Range(0.5f, 3.0f));
			
			// The loop keeps running while the flask is held, but blinks are skipped.
			if(!isGrabbed)
				MyAnim.Play("OpenBlink");
		}
	}
	
	IEnumerator HealEyeColor() {
		Color initCol = NotHealedColor;
		float prog = 0;
		Color[] vertColors;
		while(prog < 1.0f) {
			// At a rate of 1.5 per second the fade takes about 0.67 s; Clamp01 makes the last
			// frame exactly black and ends the loop.
			prog = Mathf.Clamp01(prog + Time.deltaTime * 1.50f);
			initCol = Color.Lerp(NotHealedColor, Color.black, prog);
			vertColors = MyMesh.colors;
			for(int i = 0; i < MyMesh.vertexCount; ++i)
				vertColors[i] = initCol;
			
			MyMesh.colors = vertColors;
			
			yield return null;
		}
	}
}
