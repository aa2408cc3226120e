/*
 * Looks up one product's settings by bundle id. It loads the product list text asset from
 * Resources and parses it as a JSON array of objects. The first entry whose BundleId matches is
 * copied into a new ProductInfo. A missing asset or an unmatched id logs an error and returns
 * null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace TelvelixPlatform
{
	public static class PlatformUtil
	{
		private static string ProductListResourcePath = "ProductList";

		/*! The product of this bundle id from the product list, or null if it is not listed */
		public static ProductInfo GetActiveProductInfo(string bundleId)
		{
			var productList = Resources.Load(ProductListResourcePath, typeof(TextAsset)) as TextAsset;
			if (productList == null)
			{
				Debug.LogError("PlatformUtil: no product list at Resources/" + ProductListResourcePath);
				return null;
			}

			foreach (var product in JsonConvert.DeserializeObject<List<JObject>>(productList.text))
			{
				if ((string)product["BundleId"] == bundleId)
				{
					var info = ScriptableObject.CreateInstance<ProductInfo>();
					JsonConvert.PopulateObject(product.ToString(), info);
					info.name = bundleId;
					return info;
				}
			}

			Debug.LogError("PlatformUtil: no product for bundle id " + bundleId);
			return null;
		}
	}
}
