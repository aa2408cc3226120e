using UnityEngine;

namespace MelreDor
{
	/*! \brief The parents tile; the settings page can hide it */
	public class Parents : MonoBehaviour
	{
		private static string TileName = "parents";

		/*! Toggle registered by Intro: 1 hides the parents tile */
		public const string ParentsPrefsKey = "hide_for_parents";

		public string Error { get; protected set; }

		public bool ForParentsEnabled
		{
			get
			{
				return PlayerPrefs.GetInt(ParentsPrefsKey, 0) == 0;
			}
		}

		public void Clear()
		{
			Error = null;
		}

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
