/*
 * Event names as constant strings. The string value is what gets sent in the JSON "event" field,
 * not the constant's name.
 */
namespace MelreDor
{
	/*! Names of the events the Controller tracks */
	public static class MixpanelConstants
	{
		public const string EventAppStarted							= "App Started";
		/// <summary>
		/// Analytics tracks this from OnApplicationQuit, with no properties.
		/// </summary>
		public const string EventAppClosed							= "App Closed";
		public const string EventSettingsClicksHomeScreenIcon		= "Settings - Clicks Home Screen Icon";
		public const string EventForParentsClicksHomeScreenIcon		= "For Parents - Clicks Home Screen Icon";
		public const string EventXPromoClicksHomeScreenIcon			= "XPromo - Clicks Home Screen Icon";
		public const string EventXPromoImpressionIconOnHomeScreen	= "XPromo - Impression Icon On Home Screen";
	}
}
