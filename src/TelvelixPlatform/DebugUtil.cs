using UnityEngine;

namespace TelvelixPlatform
{
	/*! \brief Logging for the platform code */
	public static class DebugUtil
	{
		public static void Log(string message)
		{
			Debug.Log(message);
		}
	}
}
