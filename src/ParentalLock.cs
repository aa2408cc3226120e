using System;
using UnityEngine;

/// <summary>
/// A lock before the parents area: it passes when three fingers are held down together for two
/// seconds and fails on a one-finger tap. Either way it hides and calls back with the result.
/// </summary>
public static class ParentalLock
{
	const int	FingersToPass	= 3;
	const float	SecondsToHold	= 2f;

	public static bool visible { get; private set; }

	static Action<bool>	s_Callback;
	static LockScreen	s_Screen;

	/// <summary>
	/// Puts up the lock. A lock already up fails first, so each callback is called once.
	/// </summary>
	public static void Show(Action<bool> callback)
	{
		if (visible)
		{
			Finish(false);
		}

		s_Callback = callback;
		s_Screen = new GameObject("ParentalLock").AddComponent<LockScreen>();
		UnityEngine.Object.DontDestroyOnLoad(s_Screen.gameObject);
		visible = true;
	}

	static void Finish(bool success)
	{
		var callback = s_Callback;
		s_Callback = null;
		visible = false;
		UnityEngine.Object.Destroy(s_Screen.gameObject);
		s_Screen = null;

		if (callback != null)
		{
			callback(success);
		}
	}

	/// <summary>
	/// Watches the touches while the lock is up and draws it.
	/// </summary>
	class LockScreen : MonoBehaviour
	{
		float	heldTime;
		int		mostFingers;	// most fingers down at once since the screen was last clear

		void Update()
		{
			if (s_Screen != this)
			{
				return;
			}

			int down = 0;
			foreach (Touch touch in Input.touches)
			{
				if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
				{
					down++;
				}
			}
			mostFingers = Mathf.Max(mostFingers, Input.touchCount);

			if (down >= FingersToPass)
			{
				heldTime += Time.deltaTime;
				if (heldTime >= SecondsToHold)
				{
					Finish(true);
				}
				return;
			}
			heldTime = 0f;

			if (down == 0)
			{
				// All fingers are up: a lone finger that came and went was a tap.
				if (mostFingers == 1)
				{
					Finish(false);
				}
				mostFingers = 0;
			}
		}

		void OnGUI()
		{
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "Hold three fingers on the screen for two seconds");
		}

		void OnDestroy()
		{
			// Destroyed from outside (not by Finish): the lock is gone without a result.
			if (s_Screen == this)
			{
				s_Screen = null;
				s_Callback = null;
				visible = false;
			}
		}
	}
}
