namespace MelreDor
{
	/*! How the promo service is used; the names of TelvelixPlatform.ProductInfo.PromoAPI */
	public enum ServiceMode
	{
		None,
		Tile
	}
}
