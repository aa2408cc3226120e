using UnityEngine;

/**
 * @ingroup Games
 */
/**
Script for the Dirt spots throughout the level. Holds information about how much power the speck of dirt has to it.
 */
public class DirtSpots : MonoBehaviour
{
	// How much power this object has. On depletion, destroy.
	public float POWERRR = 5;
	// Area this dirt encompasses, to be used with brushing.
	public float radius = 2;
	/// <summary>
	/// Starting power, captured in Start; ModPower and ResetPower both rely on it.
	/// </summary>
	private float savedPower;
	private SpriteAnimsHelper MySpriteAnim;
	
	/// <summary>
	/// POWERRR must be set before Start runs for savedPower to capture it; a savedPower of zero
	/// would make the ratio in ModPower divide by zero.
	/// </summary>
	void Start ()
	{
		// Inspector changes made before Start become the baseline that ResetPower restores.
		savedPower = POWERRR;
		// Must be found on this object or a child; ModPower calls it without a null check.
		MySpriteAnim = GetComponentInChildren<SpriteAnimsHelper>();
	}
	
	/**
	Reset the power to the saved power.
	 */
	public void ResetPower()
	{
		// Restores the power counter only; the sprite frame updates on the next ModPower call.
		POWERRR = savedPower;
	}
	
	/**
	Modifies the power.
	 * @param mod Modification to apply. This amount is added to the power.
	 * @return true if power is completely depleted.
	 */
	public bool ModPower(float mod)
	{
		// Change the power acccording to 'mod'.
		POWERRR += mod;
		// Power of exactly zero maps to 0 percent left, which shows the last frame.
		float thisPow = 0;
		// Prevent invalid states.
		if (POWERRR != 0)
		{
			// Find the percent of total power, clamped 0 and 1.
			thisPow = Mathf.Clamp01(POWERRR/savedPower);
		}
		
		// Frame shown is the fraction cleaned: with 5 saved and 2 left, 1 - 0.4 = 0.6. Whether the
		// spot counts as finished is decided by SpriteAnimsHelper's return value, not by POWERRR
		// reaching zero.
		return MySpriteAnim.ShowFramePercent(1-thisPow, true);
	}
}
