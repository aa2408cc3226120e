using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace MelreDor
{
	/*! \brief The settings the Android settings page shows, kept in PlayerPrefs */
	public static class AndroidSettings
	{
		/*! An on/off setting stored as the int 1/0 */
		public class ToggleSetting
		{
			public string Key { get; private set; }
			public bool DefaultValue { get; private set; }

			public ToggleSetting(string key, bool defaultValue)
			{
				Key = key;
				DefaultValue = defaultValue;
			}

			public bool Value
			{
				get
				{
					return PlayerPrefs.GetInt(Key, DefaultValue ? 1 : 0) == 1;
				}
			}
		}

		static List<ToggleSetting> s_Settings = new List<ToggleSetting>();

		/*! One setting a key: registering a key again replaces the earlier one */
		public static void RegisterSetting(ToggleSetting setting)
		{
			s_Settings.RemoveAll(registered => registered.Key == setting.Key);
			s_Settings.Add(setting);
		}

		public static bool IsEmpty()
		{
			return s_Settings.Count == 0;
		}

		/*! [{"key": ..., "type": "toggle", "value": true|false}, ...] in registration order */
		public static string GetSettingsString()
		{
			var settings = new List<Dictionary<string, object>>();
			foreach (var setting in s_Settings)
			{
				settings.Add(new Dictionary<string, object> { { "key", setting.Key }, { "type", "toggle" }, { "value", setting.Value } });
			}
			return JsonConvert.SerializeObject(settings);
		}
	}
}
