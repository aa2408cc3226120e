namespace MelreDor
{
	/*! Where the promo image load is */
	public enum PromoState
	{
		Cleared,
		Loading,
		Failed,
		Complete
	}
}
