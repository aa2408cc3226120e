using UnityEngine;

namespace TelvelixPlatform
{
	/*! \brief What the platform offers for one product (one entry of the product list) */
	public class ProductInfo : ScriptableObject
	{
		/*! Names of the cross promotion APIs; MelreDor.ServiceMode has the same names */
		public enum PromoAPI
		{
			None,
			Tile
		}

		public string	BundleId;
		public bool		ParentsEnabled;
		public bool		PromoEnabled;
		public PromoAPI	CrossPromoAPI;
		public string	ParentsUrl;
		public string	PromoServiceUrl;
	}
}
