namespace MelreDor
{
	/*! \brief The promo service's answer */
	public class PromoData
	{
		public ServiceMode	Mode;
		public string		ImageUrl;
		public string		PageUrl;
	}
}
