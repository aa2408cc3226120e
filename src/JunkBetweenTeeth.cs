/*
 * Stores the starting POWERRR value so ResetPower can restore it later.
 */
using UnityEngine;

public class JunkBetweenTeeth : MonoBehaviour {
	private float savedPower;
	public float POWERRR = 5f;
	public float radius	= 2f;

	void Start() {
		savedPower = POWERRR;
	}

	public void ResetPower() {
		POWERRR = savedPower;
	}
}
