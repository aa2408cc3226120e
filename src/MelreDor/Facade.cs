namespace MelreDor
{
	/*! \brief What the game calls: the Controller's start and tiles, and the intro movie */
	public static class Facade
	{
		public static void OnApplicationStart()
		{
			var controller = Controller.Instance;
			if (controller)
			{
				controller.OnApplicationStart();
			}
		}

		public static void ShowGUI(bool animated, bool hidePromo)
		{
			var controller = Controller.Instance;
			if (controller)
			{
				controller.ShowGUI(animated, hidePromo);
			}
		}

		public static void HideGUI(bool animated)
		{
			var controller = Controller.Instance;
			if (controller)
			{
				controller.HideGUI(animated);
			}
		}

		/*! The platform plays the movie file and calls back InvokeOnVideoWillAppear/DidDisappear */
		public static void PlayIntroMovie(string file)
		{
			var controller = Controller.Instance;
			if (controller)
			{
				controller.Native.PlayVideo(file);
			}
		}
	}
}
