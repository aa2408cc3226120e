using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace MelreDor
{
	/*! \brief The promo tile: loads the image of the Service's promo and shows it */
	public class Promo : MonoBehaviour
	{
		private static string TileName = "promo";
		private static string ImageFileName = "promo_tile.png";

		/*! Toggle registered by Intro: 1 hides the promo tile */
		public const string PromoPrefsKey = "hide_promo";

		public event Action<Promo, string> OnComplete;
		public event Action<Promo, string> OnError;

		public PromoState State { get; protected set; }
		public string Error { get; protected set; }

		/* Counts loads, so a load that was cleared or replaced while waiting is dropped */
		int m_LoadNumber;

		public bool IsEnabled
		{
			get
			{
				return PlayerPrefs.GetInt(PromoPrefsKey, 0) == 0;
			}
		}

		string ImagePath
		{
			get
			{
				return Path.Combine(Application.persistentDataPath, ImageFileName);
			}
		}

		public void Clear()
		{
			m_LoadNumber++;
			State = PromoState.Cleared;
			Error = null;
		}

		/*! Fetches the image of Service.PromoData and keeps it for the tile */
		public void Load()
		{
			m_LoadNumber++;
			StartCoroutine(LoadImage(m_LoadNumber));
		}

		IEnumerator LoadImage(int loadNumber)
		{
			State = PromoState.Loading;
			Error = null;

			var data = Controller.Instance.Service.PromoData;
			if (data == null || string.IsNullOrEmpty(data.ImageUrl))
			{
				Fail("no promo image url");
				yield break;
			}

			var www = new WWW(data.ImageUrl);
			yield return www;

			if (loadNumber != m_LoadNumber)
			{
				yield break;
			}
			if (!string.IsNullOrEmpty(www.error))
			{
				Fail(www.error);
				yield break;
			}
			if (www.bytes == null || www.bytes.Length == 0)
			{
				Fail("empty promo image");
				yield break;
			}

			File.WriteAllBytes(ImagePath, www.bytes);
			State = PromoState.Complete;
			if (OnComplete != null)
			{
				OnComplete(this, data.ImageUrl);
			}
		}

		void Fail(string error)
		{
			State = PromoState.Failed;
			Error = error;
			if (OnError != null)
			{
				OnError(this, error);
			}
		}

		public void TurnContentOn(bool animated)
		{
			Controller.Instance.Native.ShowTile(TileName, ImagePath, animated);
		}

		public void TurnContentOff(bool animated)
		{
			Controller.Instance.Native.HideTile(TileName, animated);
		}
	}
}
