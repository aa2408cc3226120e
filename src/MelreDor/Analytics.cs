/*
 * Sends events to the platform as JSON through Controller.Instance.Native.TrackEvent. TimeEvent
 * stores a start time for an event name, and the next TrackEvent with that name uses it up, adding
 * the elapsed seconds as "$duration". Quitting the app tracks the app-closed event.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace MelreDor
{
	/*! \brief Tracks events through the platform; a timed event gets its $duration when tracked */
	public class Analytics : MonoBehaviour
	{
		private static string DurationPropertyKey = "$duration";

		Dictionary<string, float> m_EventStartTimes = new Dictionary<string, float>();

		/*! Starts the timer that the next TrackEvent(eventName) reads */
		public void TimeEvent(string eventName)
		{
			m_EventStartTimes[eventName] = Time.realtimeSinceStartup;
		}

		public void TrackEvent(string eventName, Dictionary<string, object> properties = null)
		{
			// Copies the caller's properties so that adding the duration never changes the
			// dictionary they passed in.
			var allProperties = properties == null ? new Dictionary<string, object>() : new Dictionary<string, object>(properties);

			float startTime;
			if (m_EventStartTimes.TryGetValue(eventName, out startTime))
			{
				// Removing the start time makes each timer one-shot, so tracking the same name
				// again sends no duration unless TimeEvent runs again.
				m_EventStartTimes.Remove(eventName);
				// For example, TimeEvent at 10.0 and TrackEvent at 12.5 gives a duration of 2.5
				// seconds.
				allProperties[DurationPropertyKey] = Time.realtimeSinceStartup - startTime;
			}

			var eventJson = JsonConvert.SerializeObject(new Dictionary<string, object> { { "event", eventName }, { "properties", allProperties } });
			Controller.Instance.Native.TrackEvent(eventJson);
		}

		void OnApplicationQuit()
		{
			TrackEvent(MixpanelConstants.EventAppClosed);
		}
	}
}
