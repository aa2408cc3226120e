using UnityEngine;

namespace MelreDor
{
	/*! \brief The Android side: each member is one call to the game activity */
	public class Native : MonoBehaviour
	{
		private static string ActivityClassName = "com.draletra.activity.DraleTraGameActivity";

		public bool isPromoWebViewVisible;
		public bool isParentsWebViewVisible;

		AndroidJavaObject m_Activity;

		AndroidJavaObject Activity
		{
			get
			{
				if (m_Activity == null)
				{
					var activityClass = new AndroidJavaClass(ActivityClassName);
					m_Activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
				}
				return m_Activity;
			}
		}

		public string BundleId
		{
			get
			{
				return Application.bundleIdentifier;
			}
		}

		public void SetSettingsTileEnabled(bool enabled)
		{
			Activity.Call("setSettingsTileEnabled", enabled);
		}

		public void SetPromoTileEnabled(bool enabled)
		{
			Activity.Call("setPromoTileEnabled", enabled);
		}

		public void SetParentsTileEnabled(bool enabled)
		{
			Activity.Call("setParentsTileEnabled", enabled);
		}

		/*! tile is "settings", "parents" or "promo"; image is a file for the tile, or null */
		public void ShowTile(string tile, string image, bool animated)
		{
			Activity.Call("showTile", tile, image, animated);
		}

		public void HideTile(string tile, bool animated)
		{
			Activity.Call("hideTile", tile, animated);
		}

		public void OpenWebView(string url)
		{
			Activity.Call("openWebView", url);
		}

		/*! With defer the platform hands the url back through OnParentsDeferred instead of opening it */
		public void OpenParentsWebView(string url, bool defer)
		{
			Activity.Call("openParentsWebView", url, defer);
		}

		/*! settings is AndroidSettings.GetSettingsString()'s JSON */
		public void ShowSettings(string settings)
		{
			Activity.Call("showSettings", settings);
		}

		public void PlayVideo(string file)
		{
			Activity.Call("playVideo", file);
		}

		/*! eventJson is {"event": name, "properties": {...}} */
		public void TrackEvent(string eventJson)
		{
			Activity.Call("trackEvent", eventJson);
		}
	}
}
