/*
 * Runs the dog-healing scene. Start spawns a foot animation, scatters hair meshes into one
 * combined mesh, and spawns the first bugs on the z = 0 plane. A bug count, reached through a
 * static instance, drives the waves: each BugDone call lowers it, and at zero NextWave either
 * plays the foot animation for another wave or, after the last wave, blocks input, runs Burken's
 * finish animation and switches to the feeding scene. Screen positions are picked with a margin of
 * half a hair and projected onto the plane.
 */
using UnityEngine;
using System.Collections;

public class Heal_Dog : MonoBehaviour {

private Plane GamePlane;

public GameObject[] BugPrefabs;

public int MaxBugsPerScratch = 3;

public Material HairMat;

public Mesh[] HairMeshes;

public int Waves = 3;

public int Hairs = 75;

public GameObject FootPrefab;

private Animation FootAnim;

public Burken burken;

public AudioClip[] fleaShouts;

public Vector2 HairSize;

private int ScreenHairSizeX;
private int ScreenHairSizeY;

public Transform InitialSpawnPos;

// Start is called when this is loaded.
IEnumerator Start() {
	GamePlane = new Plane(Vector3.back, Vector3.zero);

	// Stored statically so the static BugDone can reach this scene's bug count; BugDone depends on
	// Start having run first.
	HealDogInstance = this;

	if (FootPrefab != null) {

		GameObject footInstance = Instantiate(FootPrefab) as GameObject;

		if (footInstance != null) {

			FootAnim = footInstance.animation;	

			FootAnimEvents footEvents = footInstance.GetComponentInChildren<FootAnimEvents>();

			if (footEvents != null) {

				footEvents.MyOwnerScript = this;
			}
		}
	}

	if (FootAnim == null) {

		Debug.LogError("No foot O_o?");
		yield break;
	}

	// Calculate HairSize based on unity plane.
	Vector3 vec = Camera.main.ScreenToWorldPoint(Vector3.zero);
	vec.x += (Camera.main.transform.right * HairSize.x).x;
	vec.y += (Camera.main.transform.up * HairSize.y).y;

	HairSize = Camera.main.WorldToScreenPoint(vec);

	ScreenHairSizeX = (int)HairSize.x / 2;
	ScreenHairSizeY = (int)HairSize.y / 2;

	SpawnSomeHairs();

	// Wait a bit.
	yield return new WaitForSeconds(1.5f);

	wave++;

	// Play voice.
	BugsLaugh();

	// Spawn two bugs; the wave is held open until both spawns are out.
	currentBugs++;
	for (int i = 0; i < 2; i++) {

		int spawnpickX = Random.Range(ScreenHairSizeX, Screen.width - ScreenHairSizeX);
		int spawnpickY = Random.Range((int)Burken.BurkOnScreenSize.y + ScreenHairSizeY, Screen.height - ScreenHairSizeY);

		Vector3 spawnPos = Camera.main.ScreenToWorldPoint(new Vector3(spawnpickX, spawnpickY, 0.0f));

		// ScreenToWorldPoint with depth 0 gives a point at the camera, so a ray along the camera's
		// forward finds where that pixel meets the game plane.
		Ray ray = new Ray(spawnPos, Camera.main.transform.forward);			
		float impactDist;

		GamePlane.Raycast(ray, out impactDist);

		// Project onto the game plane.
		spawnPos += Camera.main.transform.forward * impactDist;

		SpawnSomeBugs(spawnPos);

		yield return new WaitForSeconds(0.75f);
	}
	// Releases the hold taken before the loop; if every bug is already gone, this starts the next
	// wave.
	BugDone();

	// Animate Burk to help.
	Burken.BurkAnim.Play();
}

void SpawnSomeHairs() {

	HairMeshHolder = new GameObject("HairMeshHolder");
	HairMeshHolder.AddComponent<MeshFilter>();

	HairMeshHolder.AddComponent<MeshRenderer>();
	HairMeshHolder.renderer.material = HairMat;

	MeshFilter cir = HairMeshHolder.GetComponent<MeshFilter>();

	Transform cam = Camera.main.transform;

	CombineInstance[] combine = new CombineInstance[Hairs];

	Vector2[] prevHairs = new Vector2[Hairs];

	for(int j = 0; j < combine.Length; j++){

		combine[j].mesh = HairMeshes[Random.Range(0, HairMeshes.Length)];

		// Position it in the game, but not too close to other hairs.
		bool success = true;

		// Try to create some amount of tries to get a good place.
		int iter = combine.Length * 4;

		int spawnpickX;
		int spawnpickY;

		do {

			success = true;

			spawnpickX = Random.Range(ScreenHairSizeX, Screen.width - ScreenHairSizeX);
			spawnpickY = Random.Range((int)Burken.BurkOnScreenSize.y + ScreenHairSizeY - ScreenHairSizeY, Screen.height - ScreenHairSizeY - ScreenHairSizeY);

			// Squared so it compares with sqrMagnitude; hairs need to be 3% of screen width
			// apart.
			float padding = Screen.width * 0.03f;

			// On a 1000-pixel-wide screen the gap is 30 pixels, squared to 900.
			padding = padding * padding;

			// Find closest hair.
			if (j > 0) {
				for(int g = 0; g < j; g++){

					float dist = (prevHairs[g] - new Vector2(spawnpickX, spawnpickY)).sqrMagnitude;
					if(dist < padding){
						success = false;
						iter--;
						break;
					}
				}
			}
		} while(!success && iter > 0);

		// Success;
		if (success) {

			prevHairs[j] = new Vector2(spawnpickX, spawnpickY);

			Vector3 spawnPos = Camera.main.ScreenToWorldPoint(new Vector3(spawnpickX, spawnpickY, 0.0f));

			Ray ray = new Ray(spawnPos, cam.forward);			
			float impactDist;

			GamePlane.Raycast(ray, out impactDist);

			// Project onto the game plane.
			spawnPos += Camera.main.transform.forward * impactDist;

			// Set pos temporarily.
			HairMeshHolder.transform.position = spawnPos;
			HairMeshHolder.transform.rotation = cam.rotation;

			// Each hair's placement is captured as the holder's matrix; the holder is then reset
			// to the origin, so the combined world-space vertices render where they were placed.
			combine[j].transform = HairMeshHolder.transform.localToWorldMatrix;
		}
	}

	// Reset original.
	HairMeshHolder.transform.position = Vector3.zero;
	HairMeshHolder.transform.rotation = Quaternion.identity;

	cir.mesh = new Mesh();
	cir.mesh.CombineMeshes(combine);
}

private int wave;

public void NextWave() {

	// With Waves = 3, Start sets wave to 1, the next two emptyings raise it to 2 and 3, and the
	// emptying after that finishes the scene.
	if (wave == Waves) {

		// Last wave done, finish.
		StartCoroutine(FinishScene());

		return;
	}

	wave++;

	FootAnim.Play();
}

IEnumerator FinishScene() {

	// Block input.
	VirtualTouch.inputBusy = true;

	// Animate Burk.
	yield return StartCoroutine(burken.AnimateFinishBurk());

	GUI_Controller.SwitchScene("_Feeding", GUI_Controller.TransitionType.Stars, false, false);
}

private int currentBugs;

public void SpawnSomeBugs(Vector3 pos) {

	if (BugPrefabs != null) {
		// The int upper bound is exclusive, so MaxBugsPerScratch = 3 spawns 1 to 3 bugs, each
		// counted toward the wave.
		int amount = Random.Range(1, MaxBugsPerScratch + 1);
		for(int i = 0; i < amount; i++){
			Instantiate(BugPrefabs[Random.Range(0, BugPrefabs.Length)], pos, Quaternion.identity);
			currentBugs++;
		}
	}
}

private GameObject HairMeshHolder;

private static Heal_Dog HealDogInstance;

public void BugsLaugh() {

	if (audio) {
		audio.clip = fleaShouts[Random.Range(0, fleaShouts.Length)];
		audio.Play();
	}
}

public static void BugDone() {

	HealDogInstance.currentBugs--;

	if (HealDogInstance.currentBugs == 0) {
		HealDogInstance.NextWave();
	}
}

}
