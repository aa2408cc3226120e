/*
 * Shows and hides the platform's "settings" tile through Native, with no image, passing animated
 * on unchanged.
 */
using UnityEngine;

namespace MelreDor
{
	/*! \brief The settings tile */
	public class Settings : MonoBehaviour
	{
		private static string TileName = "settings";

		public void TurnContentOn(bool animated)
		{
			Controller.Instance.Native.ShowTile(TileName, null, animated);
		}

		public void TurnContentOff(bool animated)
		{
			Controller.Instance.Native.HideTile(TileName, animated);
		}
	}
}
