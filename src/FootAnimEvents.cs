/*
 * Relays calls to the assigned Heal_Dog owner, passing the bug spawn point's position, and plays
 * this object's audio source on Scratch.
 */
using UnityEngine;

public class FootAnimEvents : MonoBehaviour {

	// Spawn bugs
	public Transform SpawnBugsPos;
	
	// Make referr to owner
	[HideInInspector]
	public Heal_Dog MyOwnerScript;

	public void SpawnBugs() {
		// Skipped silently when either the owner or the spawn point is unassigned.
		if (MyOwnerScript != null && SpawnBugsPos != null) MyOwnerScript.SpawnSomeBugs(SpawnBugsPos.position);
	}
	
	public void BugsLaugh() {
		if (MyOwnerScript != null) MyOwnerScript.BugsLaugh();
	}
	
	public void Scratch() {
		if (audio) audio.Play();
	}
}
