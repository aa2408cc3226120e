/*
 * Fetches the promo answer for this app's bundle id and reads it with snake_case names. The answer
 * is kept only when its mode matches the Controller's ServiceMode. Load starts a coroutine, and
 * Clear or a newer Load bumps m_LoadNumber so that older coroutines drop their result. On success
 * it sets PromoData and Timestamp and raises OnComplete. Each failure sets Error and raises
 * OnError.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace MelreDor
{
	/*! \brief Asks the promo service which promo to show for this app */
	public class Service : MonoBehaviour
	{
		/*! C# names to the service's JSON names: ImageUrl <-> "image_url", enums by name */
		public static readonly JsonSerializerSettings CSharpToJsonSettings = new JsonSerializerSettings
		{
			ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() },
			Converters = { new StringEnumConverter() }
		};

		public event Action<Service> OnComplete;
		public event Action<Service> OnError;

		/*! Time.realtimeSinceStartup of the last completed load */
		public float Timestamp { get; protected set; }
		public string Error { get; protected set; }
		public PromoData PromoData { get; protected set; }

		/* Counts loads, so a load that was cleared or replaced while waiting is dropped */
		int m_LoadNumber;

		public void Clear()
		{
			// Bumping the number cancels any load in flight, which checks the number once its
			// request returns.
			m_LoadNumber++;
			Timestamp = 0;
			Error = null;
			PromoData = null;
		}

		public void Load()
		{
			m_LoadNumber++;
			StartCoroutine(LoadData(m_LoadNumber));
		}

		IEnumerator LoadData(int loadNumber)
		{
			var controller = Controller.Instance;
			ServiceMode mode;
			// Reading the mode can throw. The exception becomes an Error message, so OnError
			// listeners still hear about it.
			try
			{
				mode = controller.ServiceMode;
			}
			catch (Exception e)
			{
				Fail("unknown service mode: " + e.Message);
				yield break;
			}
			if (mode == ServiceMode.None)
			{
				Fail("service mode None");
				yield break;
			}

			// EscapeDataString percent-encodes the bundle id, so characters such as & or = cannot
			// split the query.
			var url = controller.ProductInfo.PromoServiceUrl + "?bundle_id=" + Uri.EscapeDataString(controller.Native.BundleId);
			var www = new WWW(url);
			yield return www;

			// A Clear or Load made during the request has changed the number, so this result is
			// dropped without raising either event.
			if (loadNumber != m_LoadNumber)
			{
				yield break;
			}
			if (!string.IsNullOrEmpty(www.error))
			{
				Fail(www.error);
				yield break;
			}

			PromoData data;
			try
			{
				data = JsonConvert.DeserializeObject<PromoData>(www.text, CSharpToJsonSettings);
			}
			catch (JsonException e)
			{
				Fail("unreadable answer: " + e.Message);
				yield break;
			}
			// A null result, for example a body of "null", fails here. So does an answer whose
			// mode differs from the mode read at the start.
			if (data == null || data.Mode != mode)
			{
				Fail("answer not for service mode " + mode);
				yield break;
			}

			PromoData = data;
			Timestamp = Time.realtimeSinceStartup;
			if (OnComplete != null)
			{
				OnComplete(this);
			}
		}

		/// <summary>
		/// Fail leaves PromoData and Timestamp as they were, so an earlier successful answer stays
		/// readable.
		/// </summary>
		void Fail(string error)
		{
			Error = error;
			if (OnError != null)
			{
				OnError(this);
			}
		}
	}
}
