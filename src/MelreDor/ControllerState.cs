namespace MelreDor
{
	/*! What the Controller shows; NotStarted until OnApplicationStart has run */
	public enum ControllerState
	{
		NotStarted,
		Hidden,
		Starting,
		Started,
		Visible,
		SansPromoVisible
	}
}
