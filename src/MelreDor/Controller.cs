using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using TelvelixPlatform;
using UnityEngine;

namespace MelreDor
{
	
	/*! \brief Main class: interacts with the plugins and 
	  handles all the logic behind what to show (if any)
	*/
	public class Controller : MonoBehaviour 
	{
		public delegate void WebNavigationCallback(string url);
		public delegate void DeferOpenWebCallback(string url);
		

		public event System.Action OnPromoWebViewWillAppear;
		public event System.Action OnPromoWebViewDidDisappear;
		public event System.Action OnParentsWebViewWillAppear;
		public event System.Action OnParentsWebViewDidDisappear;
		public event System.Action OnWebViewDidDisappear;
		public event System.Action OnWebViewDidAppear;
		public event System.Action OnVideoDidDisappear;
		public event System.Action OnVideoDidAppear;
		public event WebNavigationCallback OnWebNavigation;
		public event DeferOpenWebCallback DeferOpenWebView;

		protected static Controller s_Instance = null;
		
		private static string PlayerPrefsNumberOfLaunchesKey = "numberOfLaunches";
		private static string MixPanelPropertyNumberOfLaunchesCountKey = "count";

		/*Components*/
		[System.NonSerialized]
		protected Analytics m_Analytics;
		[System.NonSerialized]
		protected Native m_Native;
		[System.NonSerialized]
		protected Settings m_Settings;
		[System.NonSerialized]
		protected Parents m_Parents;
		[System.NonSerialized]
		protected Promo m_Promo;
		[System.NonSerialized]
		protected Service m_Service;

		#region getters/setters
		public static Controller Instance
		{
			get
			{
				// Builds the hierarchy on first use while playing. No new object is made while
				// quitting or outside play mode, and then this may return null. The Unity bool
				// test also treats a destroyed instance as missing.
				if (IsPlaying && !IsQuitting && !s_Instance)
				{
					s_Instance = new GameObject("MelreDor").AddComponent<Controller>();

					/*Components*/
					var analytics = new GameObject("Analytics").AddComponent<Analytics>();
					// Lock is a bare GameObject with no component.
					var lockGo    = new GameObject("Lock");
					var parents   = new GameObject("Parents").AddComponent<Parents>();
					var promo     = new GameObject("Promo").AddComponent<Promo>();
					var native    = new GameObject("Native").AddComponent<Native>();
					var service   = new GameObject("Service").AddComponent<Service>();
					var settings  = new GameObject("Settings").AddComponent<Settings>();

					analytics.transform.parent    = s_Instance.transform;
					lockGo   	  .transform.parent    = s_Instance.transform;
					parents  	  .transform.parent    = s_Instance.transform;
					promo    	  .transform.parent    = s_Instance.transform;
					native   	  .transform.parent    = s_Instance.transform;
					service  	  .transform.parent    = s_Instance.transform;
					settings 	  .transform.parent    = s_Instance.transform;

					// DontDestroyOnLoad on the root keeps every child component across scene
					// loads.
					DontDestroyOnLoad(s_Instance);
				}

				return s_Instance;
			}
		}

		public static string InstanceAssetPath
		{
			get
			{
				return "Assets/MelreDor/Resources/MelreDor.prefab";
			}
		}

		public static string InstanceResourcePath
		{
			get
			{
				return "MelreDor";
			}
		}

		public static bool IsPlaying
		{
			get
			{
				return Application.isPlaying;
			}
		}

		public static bool IsQuitting { get; protected set; }
		public bool IsVideoPlaying { get; protected set; }


		/*Components*/
		public Analytics	Analytics   { get { this.m_Analytics   = this.m_Analytics   ?? GetComponentInChildren<Analytics>();   return this.m_Analytics;   } set { this.m_Analytics   = value; } }
		/// <summary>
		/// The product info is looked up by bundle id and cached once the lookup returns a value.
		/// </summary>
		public ProductInfo	ProductInfo { get
		{ if (!this.m_ProductInfo)					
		  { this.m_ProductInfo = PlatformUtil.GetActiveProductInfo( Native.BundleId );
		  }
		  return              this.m_ProductInfo; }
		}
		[System.NonSerialized]
		ProductInfo m_ProductInfo;
		/// <summary>
		/// The ?? operator tests the C# reference, not Unity's destroyed state. A cached component
		/// is therefore kept once found and never looked up again.
		/// </summary>
		public Native		Native      { get { this.m_Native      = this.m_Native      ?? GetComponentInChildren<Native>();      return this.m_Native;      } }
		public Settings	    Settings    { get { this.m_Settings    = this.m_Settings    ?? GetComponentInChildren<Settings>();    return this.m_Settings;    } }
		public Parents		Parents     { get { this.m_Parents     = this.m_Parents     ?? GetComponentInChildren<Parents>();     return this.m_Parents;     } }
		
		/// <summary>
		/// The settings tile exists only on Android.
		/// </summary>
		public bool 		SettingsEnabled { get { return Application.platform == RuntimePlatform.Android; } }
		public bool			ParentsEnabled  { get { return this.ProductInfo.ParentsEnabled && this.Parents.ForParentsEnabled; } }

		public Promo		Promo       { get { this.m_Promo       = this.m_Promo       ?? GetComponentInChildren<Promo>();       return this.m_Promo;       } }
		public bool			PromoEnabled    { get { return this.ProductInfo.PromoEnabled; } }

		public Service		Service  	{ get { this.m_Service	   = this.m_Service	    ?? GetComponentInChildren<Service>();	  return this.m_Service;	    } }

		public ServiceMode  ServiceMode { get
		{
			// The product info is looked up again on every call. Enum.Parse is case-sensitive here
			// and throws if CrossPromoAPI's name has no ServiceMode member.
			return (ServiceMode)Enum.Parse( typeof(ServiceMode), PlatformUtil.GetActiveProductInfo( Controller.Instance.Native.BundleId ).CrossPromoAPI.ToString() );
		} }
		
		public ControllerState State { get; protected set; }
		
		
		public static T ParseEnum<T>(string value)
		{
			// The match ignores case. An unknown name throws ArgumentException, and a null value
			// throws ArgumentNullException.
			return (T) Enum.Parse(typeof (T), value, true);
		}

		#endregion
		
		#region MonoBehaviour
		
		public void OnApplicationQuit()
		{
			IsQuitting = true;
		}

		/*! When Controller gets activated */
		public void OnEnable()
		{
		}

		/*! When controller is terminated */
		public void OnDisable()
		{
		}
		
		#endregion

		/*! Called when an Web View appears above Unity's RootViewController */
		public void InvokeOnWebViewWillAppear( string data )
		{
			DebugUtil.Log("Received a call for InvokeOnWebViewWillAppear. " + data );
			
			// OnWebViewDidAppear is raised already at the will-appear stage, before the audio fade
			// starts.
			if ( OnWebViewDidAppear != null )
			{
				OnWebViewDidAppear(); /* send the signal to Gameplay*/
			}
			StartCoroutine( PauseAudio() );
		}

		/* Called when an Web View just got removed from Unity's RootViewController */
		public void InvokeOnWebViewDidDisappear(string data)
		{
			DebugUtil.Log("Received a call for InvokeOnWebViewDidDisappear. " + data );
			
			if ( OnWebViewDidDisappear != null )
			{
				OnWebViewDidDisappear(); /* send the signal to Gameplay*/
			}
			StartCoroutine( ResumeAudio() );
		}
		
		public void InvokeOnPromoWebViewWillAppear( string data )
		{
			DebugUtil.Log("Received a call for InvokeOnPromoWebViewWillAppear. " + data );
			
			// The flag is set before the events so OnApplicationPause can tell that this web view
			// is in front.
			Native.isPromoWebViewVisible = true;
			
			if ( OnPromoWebViewWillAppear != null )
			{
				OnPromoWebViewWillAppear(); 
			}

			InvokeOnWebViewWillAppear( data ); /* send the signal that Promo WebView has appeared*/
		}
		
		public void InvokeOnParentsWebViewWillAppear( string data )
		{
			DebugUtil.Log("Received a call for InvokeOnParentsWebViewWillAppear. " + data );
			
			Native.isParentsWebViewVisible = true;
			
			if ( OnParentsWebViewWillAppear != null )
			{
				OnParentsWebViewWillAppear(); 
			}
			InvokeOnWebViewWillAppear( data ); /* send the signal that Parents WebView has appeared*/
		}
		
		public void InvokeOnPromoWebViewDidDisappear( string data )
		{
			DebugUtil.Log("Received a call for InvokeOnPromoWebViewDidDisappear. " + data );
			
			// An "error" payload also forces a reload. The flag is cleared first, so one pause
			// causes only one deferred reload.
			if ( this.ShouldReloadPromoAfterWebViewClose || data == "error" )
			{
				this.ShouldReloadPromoAfterWebViewClose = false;
				ReloadPromoContent( true );
			}
			
			Native.isPromoWebViewVisible = false;
			
			if ( OnPromoWebViewDidDisappear != null )
			{
				OnPromoWebViewDidDisappear(); 
			}
			
			InvokeOnWebViewDidDisappear( data ); /* send the signal that Promo WebView has disappeared*/
		}

		/*! Called when parents area web view gets closed */
		public void InvokeOnParentsWebViewDidDisappear( string data )
		{
			DebugUtil.Log("Received a call for InvokeOnParentsWebViewDidDisappear. " + data );
			
			if ( ShouldReloadParentsAfterWebViewClose || data == "error" )
			{
				ShouldReloadParentsAfterWebViewClose = false;
				ReloadParentsContent( true );
			}
			
			Native.isParentsWebViewVisible = false;
			
			if ( OnParentsWebViewDidDisappear != null )
			{
				OnParentsWebViewDidDisappear(); 
			}
			
			InvokeOnWebViewDidDisappear( data ); /* send the signal that Parents WebView has disappeared*/
		} 
		
		/* Called when video Web View is opened. Off the HUD*/
		public void InvokeOnVideoWillAppear()
		{
			DebugUtil.Log("Received a call for InvokeOnVideoWillAppear. ");

			// All three tiles are turned off, without animation, while the video plays.
			this.IsVideoPlaying = true;

			if ( OnVideoDidAppear != null )
			{
				OnVideoDidAppear();
			}
			
			Promo   .TurnContentOff(false);
			Parents .TurnContentOff(false);
			Settings.TurnContentOff(false);
			
			StartCoroutine( PauseAudio() );
		}

		/* Called when the video player is closed */
		public void InvokeOnVideoDidDisappear( string data )
		{
			DebugUtil.Log("Received a call for InvokeOnVideoDidDisappear. " + data );
			
			this.IsVideoPlaying = false;
			
			if ( this.OnVideoDidDisappear != null ) 
			{
				this.OnVideoDidDisappear();
			}
			
			// The visible states restore the tiles that InvokeOnVideoWillAppear turned off (promo
			// only in Visible); other states leave them off.
			if (State == ControllerState.Visible || State == ControllerState.SansPromoVisible)
			{
				ReloadParentsContent(false);
				ReloadPromoContent(false);
				ReloadSettingsContent();
			}
		
			StartCoroutine( ResumeAudio() );
		}
		
		#region GUI stuffs
		private void disableGui()
		{
			DebugUtil.Log("disableGui()");
			Controller.Instance.Native.SetSettingsTileEnabled(false);
			Controller.Instance.Native.SetPromoTileEnabled(false);
			Controller.Instance.Native.SetParentsTileEnabled(false);
		}

		private void enableGui()
		{
			DebugUtil.Log("enableGui()");
			Controller.Instance.Native.SetSettingsTileEnabled(true);
			Controller.Instance.Native.SetPromoTileEnabled(true);
			Controller.Instance.Native.SetParentsTileEnabled(true);
		}
		
		/*! Pause unity audio.*/
		IEnumerator PauseAudio()
		{
			// The fade starts one frame later and always starts from full volume, whatever the
			// current volume is. It takes 20 steps of 0.05 every 0.05 s, about one second in
			// total.
			yield return null;

			float vol = 1.0f;
			while ( vol > 0.0f )
			{
				vol -= 0.05f;
				AudioListener.volume = vol;
				yield return new WaitForSeconds(0.05f);
			}
		}

		/*! Resume unity after a delay audio.*/
		IEnumerator ResumeAudio()
		{
			// Fades in from silence in 0.05 steps every 0.05 s, about one second. It only ends
			// once vol has passed 1.0.
			yield return null;

			float vol = 0.0f;
			while ( vol <= 1.0f )
			{
				vol += 0.05f;
				AudioListener.volume = vol;
				yield return new WaitForSeconds(0.05f);
			}
		}
		
		#endregion
		
		#region Business Logic

		bool IsExpired
		{
		    get
		    {
		        // Service.Timestamp must be on the same clock as realtimeSinceStartup, in seconds
		        // since startup. For example, a timestamp of 30 read at 200 gives 170 > 120, so
		        // the data counts as expired.
		        var timestamp              = Service.Timestamp;
		        var elapsedTimeSinceCreate = Time.realtimeSinceStartup - timestamp; /* Time.realtimeSinceStartup=time in seconds since the startup of the application. */ 
		        // The timeout is 120 seconds.
		        var timeout                = 2 * 60;
		        return elapsedTimeSinceCreate > timeout;
		    }
		}

		bool ShouldReloadPromoAfterWebViewClose{ get; set; }

		bool ShouldReloadParentsAfterWebViewClose{ get; set; }
		
		#endregion

		#region states/rules/modes/actions
		void ReloadSettingsContent()
		{
			if (State == ControllerState.Visible || State == ControllerState.SansPromoVisible)
			{
				TurnSettingsContentOn(false);
			}
			else
			{
				TurnSettingsContentOff(false);
			}
		}

		/// <summary>
		/// Both branches turn the tile on. forceReload only adds Parents.Clear() first.
		/// </summary>
		void ReloadParentsContent(bool forceReload = false)
		{
			if (State == ControllerState.Visible || State == ControllerState.SansPromoVisible)
			{
				if ( forceReload ) 
				{
					Parents.Clear(); /* Forces load of new content even if old currently loaded data is still valid */
					TurnParentsContentOn(true);
				}
				else
				{
					TurnParentsContentOn(true);
				}
			}
			else
			{
				TurnParentsContentOff(false);
			}
		}
		
		void ReloadPromoContent(bool forceReload = false)
		{
			if ( !Promo.IsEnabled ) /* if xpromos disabled for this app, dont bother doing anything*/
			{
				return;
			}

			// Only Visible shows promo; SansPromoVisible turns it off. On reload the tile is not
			// turned on here; it waits for the Service then Promo completion chain.
			if (State == ControllerState.Visible)
			{
				if (IsExpired || forceReload)
				{
					DebugUtil.Log("Reload promo Content, forceReload: " + forceReload + ", IsExpired: " + IsExpired);
					// Clearing both Promo and Service makes Service.Load fetch fresh data even if
					// the cached data is still valid.
					Promo.Clear(); /* Forces blurred image be reloaded when coming out of fresh install*/
					Service.Clear(); /* Forces load of new content even if old currently loaded data is still valid */
					Service.Load();
				}
				else
				{
					TurnPromoContentOn(true);
				}
			}
			else
			{
				TurnPromoContentOff(false);
			}
		}

		public void SendEventAppStarted()
		{
			if ( !PlayerPrefs.HasKey( PlayerPrefsNumberOfLaunchesKey ) )
			{
				PlayerPrefs.SetInt( PlayerPrefsNumberOfLaunchesKey, 0 );
			}
			// The first launch stores 1. For example, a stored 4 becomes 5 and is sent as "count".
			// Save writes it to disk before the event is tracked.
			var numberOfLaunches = PlayerPrefs.GetInt( PlayerPrefsNumberOfLaunchesKey );
			numberOfLaunches++;
			PlayerPrefs.SetInt( PlayerPrefsNumberOfLaunchesKey, numberOfLaunches );
			PlayerPrefs.Save();
			 
			Analytics.TrackEvent( MixpanelConstants.EventAppStarted,
			                     new Dictionary<string, object> { { MixPanelPropertyNumberOfLaunchesCountKey, numberOfLaunches } } ); 
		}
		
		public void ShowGUI(bool animated, bool hidePromo = false)
		{
			OnApplicationStart(); /* Load data from the plugin and set state enums (Controller and Promo if needed)*/
			
			{
				// hidePromo picks SansPromoVisible, which shows settings and parents but keeps
				// promo off.
				State = hidePromo ? ControllerState.SansPromoVisible : ControllerState.Visible;
				ReloadParentsContent(false);
				ReloadSettingsContent();
				ReloadPromoContent(false);
			}
		}
		
		public void HideGUI(bool animated)
		{
			DebugUtil.Log("Controller.HideGUI()");
			// State is set before the tiles go off. Load callbacks that arrive later then see
			// Hidden and leave the tiles off.
			State = ControllerState.Hidden;
			TurnSettingsContentOff(animated);
			TurnParentsContentOff(animated);
			TurnPromoContentOff(animated);
		}

		void OnApplicationFocus(bool focusStatus) 
		{
			DebugUtil.Log( "Controller.OnApplicationFocus(OnApplicationFocu" + focusStatus + ")" );
		}

		/* Called when the app is going to paused mode (e.g. a call, closing the app)
		   and when the app is resuming -meaning, once the user closes the app, we're back here to resume)*/
		void OnApplicationPause(bool paused)
		{
			// On pause, promo is always turned off, but the parents tile is kept while its web
			// view is up. On resume, a visible web view means that view owns the screen, so the
			// reloads are deferred to its DidDisappear handler and audio is muted until that
			// handler fades it back in.
			DebugUtil.Log("Controller.OnApplicationPause(" + paused +").ControllerState: " + State);
			if ( State == ControllerState.Visible || State == ControllerState.SansPromoVisible)
			{
				if ( paused )
				{
					TurnPromoContentOff(false);
					
					if ( !Native.isParentsWebViewVisible ) 
					{
						DebugUtil.Log("Controller.OnApplicationPause-> IS PARENTS WEB VIEW VISIBLE => NO - Turn Content Off!");
						TurnParentsContentOff(false); /* only turn off the content if the webview isnt up, otherwise it will turn off and make it back on*/
					}
				}
				else /*Not paused*/
				{
					if ( Native.isParentsWebViewVisible || Native.isPromoWebViewVisible) 
					{
						AudioListener.volume = 0;
					}
					
					// If web view controller was visible then something was at the foreground (web view, app store, SMS, Video player (Android/iOS))
					if ( Native.isParentsWebViewVisible ) 
					{
						DebugUtil.Log("Controller.OnApplicationPause-> For parents IS VISIBLE");
						ShouldReloadParentsAfterWebViewClose = true;
					} 
					else if (Parents.ForParentsEnabled)
					{
						DebugUtil.Log("Controller.OnApplicationPause-> turn for parents content on");
						TurnParentsContentOn(false);  /*forparents*/
					}
					else
					{
						DebugUtil.Log("Controller.OnApplicationPause-> turn for parents content off");
						TurnParentsContentOff(false);
					}
					
					if ( Native.isPromoWebViewVisible ) 
					{
						DebugUtil.Log("Controller.OnApplicationPause-> ShouldReloadPromoAfterWebViewClose=>TRUE");
						ShouldReloadPromoAfterWebViewClose = true;
					}
					else
					{
						DebugUtil.Log("Controller.OnApplicationPause-> ReloadPromoContent");
						if ( Promo.IsEnabled )
							ReloadPromoContent( Service.PromoData == null || Service.PromoData.ImageUrl == null || Service.PromoData.ImageUrl.Length == 0 ); /* Checking data.ImageUrl fixes a bug where at the app launch the blurred image doesn't show up on the Promo tile if you 1) lauch the app, 2) Launch a web page from the app, 3) close the page and the app */
						else
							TurnPromoContentOff(false);
					}

					ReloadSettingsContent();
				}
			}
			else
			{
				DebugUtil.Log("Controller.OnApplicationPause(" + paused + ")Do Nothing");
			}
		}

		/* Called once, first thing when the app is loading*/
		public void OnApplicationStart()
		{
			DebugUtil.Log( string.Format("Controller.OnApplicationStart(). ControllerState: {0}", State) );
			
			// This body runs once, while State is still NotStarted.
			if (State == ControllerState.NotStarted)
			{
				// State stays Starting during setup, so the TurnSettingsContentOn and
				// TurnParentsContentOn calls below only log. ShowGUI then sets a visible state and
				// reloads the tiles for real.
				State = ControllerState.Starting;
				
				SendEventAppStarted();
				Analytics.TimeEvent(MixpanelConstants.EventAppClosed); /* App closed event measures the time between the app opening and the app closing */
				/* Fetch data from the plugins */
				DebugUtil.Log("Controller.OnApplicationStart.TurnSettingsContentOn");
				TurnSettingsContentOn(true);
				
				Promo.Clear(); /* Forces blurred image be reloaded when coming out of fresh install*/
				Promo.OnComplete += OnPromoComplete;
				Promo.OnError    += OnPromoError;
				
				Service.Clear(); /* Forces load of new content even if old currently loaded data is still valid*/
				Service.OnComplete += OnServiceComplete;
				Service.OnError    += OnServiceError;

				if (ParentsEnabled)
				{
					DebugUtil.Log("Controller.OnApplicationStart.TurnParentsContentOn");
					TurnParentsContentOn(true);
				}
				
				DebugUtil.Log( string.Format("Promo is enabled: {0}. Will{1}call this.Service.Load()", PromoEnabled, PromoEnabled ? " " : " not ") );
				if (Promo.IsEnabled) /* don't bother loading promo data if this feature is disabled for this app */
				{
					// The promo tile appears through a chain: Service.OnComplete calls Promo.Load,
					// and Promo.OnComplete calls TurnPromoContentOn. Those handlers must be
					// subscribed before Load is called.
					Service.Load();
					/* Promo content will be shown after service data load ends */
				}

				State = ControllerState.Started;
			}
		}

		/*! Called when Android code tells us that audio focus changed from headphones (android)*/
		private void OnAudioFocusChange(string message)
		{
			// message is Android's focusChange: losses are negative, gains positive.
			int focusChange;
			if (!int.TryParse(message, out focusChange) || focusChange == 0)
			{
				DebugUtil.Log("Controller.OnAudioFocusChange: unknown change " + message);
			}
			else if (focusChange < 0)
			{
				StartCoroutine( PauseAudio() );
			}
			else
			{
				StartCoroutine( ResumeAudio() );
			}
		}
		
		void OnSettingsTap()
		{
			Instantiate(Resources.Load<GameObject>("AndroidGestures/AK Finger Gestures Initializer")); /* kick off native android touch tracker*/
			Analytics.TrackEvent( MixpanelConstants.EventSettingsClicksHomeScreenIcon );

			var hash = AndroidSettings.GetSettingsString();
			DebugUtil.Log("Showing settings for "+hash);
			Native.ShowSettings(hash);
		}
		
		void OnParentsTap()
		{
			Analytics.TrackEvent( MixpanelConstants.EventForParentsClicksHomeScreenIcon );
			var kickoffParentalLockInput = Resources.Load<GameObject>("AndroidGestures/AK Finger Gestures Initializer");
			var lockInput = Instantiate( kickoffParentalLockInput ) as GameObject; /* kick off native android touch tracker*/
			// Tiles stay disabled while the lock is up. The callback re-enables them whatever the
			// outcome, then destroys the gesture object made for the lock.
			disableGui();
			ParentalLock.Show( delegate(bool success) {
				enableGui();
				
				if (success)
				{
					Analytics.TrackEvent( "Lock Screen - Impression", 
					                     new Dictionary<string,object>{ {"unlocks", "yes"}, { "context", "for parents" } } );
					var url = ProductInfo.ParentsUrl;
					Native.OpenParentsWebView( url, false );
				}
				else
				{
					Analytics.TrackEvent( "Lock Screen - Impression", 
					                     new Dictionary<string,object>{ {"unlocks", "no"}, { "context", "for parents" } } );
				}
				GameObject.DestroyImmediate(lockInput);
			});
		}

		void OnParentsDeferred(string url) {
			if (DeferOpenWebView != null && DeferOpenWebView.GetInvocationList().Length > 0 /* Gameplay's delegate was set*/) 
			{
				// This opens ProductInfo.ParentsUrl, not the url argument. It does nothing unless
				// Gameplay has subscribed.
				DeferOpenWebView(ProductInfo.ParentsUrl);
			}
		}
		
		void OnParentsComplete( Parents parents )
		{
			TurnParentsContentOn(true);
		}

		void OnParentsError( Parents parents ) {
			DebugUtil.Log("Controller.OnParaentsError: " + parents.Error);
			TurnParentsContentOff(false);
		}

		void OnPromoTap( string data )
		{
			DebugUtil.Log("Controller->OnPromoTap()");
			Analytics.TrackEvent( MixpanelConstants.EventXPromoClicksHomeScreenIcon );
			// Service.PromoData must already be loaded when the tile is tapped.
			Native.OpenWebView( Service.PromoData.PageUrl );
		}
		
		void OnPromoComplete( Promo promo, string message )
		{
			DebugUtil.Log("OnPromoComplete");
			TurnPromoContentOn(true);
		}
		
		void OnPromoError( Promo promo, string error )
		{
			if ( promo != null )
			{
				// The promo's own Error replaces the passed string whenever a promo is given.
				error = promo.Error;
			}
			DebugUtil.Log("Controller.OnPromoError: " + error);
			TurnPromoContentOff(false);
		}

		void OnServiceComplete( Service service )
		{
			DebugUtil.Log("Controller.OnServiceComplete()");
			Promo.Load();
		}
		
		void OnServiceError( Service service )
		{
			DebugUtil.Log("Controller.OnServiceError: " + service.Error);
		}
		
		void TurnSettingsContentOn(bool animated)
		{
			DebugUtil.Log("Controller.TurnSettingsContentOn: ");
			// The settings tile is hidden when disabled or empty, in any state.
			if (!SettingsEnabled || AndroidSettings.IsEmpty())
			{
				Settings.TurnContentOff(false);
			}
			else if (State == ControllerState.Visible || State == ControllerState.SansPromoVisible)
			{
				Settings.TurnContentOn(animated);
				DebugUtil.Log("Controller.TurnSettingsContentOn: 0");
			}
			else
			{
				DebugUtil.Log("ControllerState not right for showing settings: " + State);
			}
		}
		
		void TurnSettingsContentOff(bool animated)
		{
			// Animation applies only when settings are enabled on this platform.
			Settings.TurnContentOff(SettingsEnabled && animated);
		}

		void TurnParentsContentOn(bool animated)
		{
			if (!ParentsEnabled)
			{
				return;
			}
			
			if (State == ControllerState.Visible || State == ControllerState.SansPromoVisible)
			{
				Parents.TurnContentOn(animated);
				DebugUtil.Log("Controller.TurnParentsContentOn: 0");
			}
			else
			{
				DebugUtil.Log("ControllerState not right for showing Parents: " + State);
			}
		}
		
		void TurnParentsContentOff(bool animated)
		{
			Parents.TurnContentOff(animated);
		}

		void TurnPromoContentOn(bool animated)
		{
			DebugUtil.Log( string.Format("Controller.TurnPromoContentOn({0})", animated) );
			DebugUtil.Log("Controller.TurnPromoContentOn=>ControllerState:" + this.State);
			if ( !PromoEnabled || !Promo.IsEnabled )
			{
				Promo.TurnContentOff(false);
				return;
			}

			if (State == ControllerState.Visible)
			{
				DebugUtil.Log("Controller.TurnPromoContentOn=>Promo.State:" + Promo.State);
				// If promo loading has not reached Complete, nothing is shown here.
				// OnPromoComplete calls back once it does.
				if (Promo.State == PromoState.Complete) /* If no new requests are needed*/
				{
					// The JSON round-trip through Service.CSharpToJsonSettings turns PromoData
					// into a dictionary whose keys match its JSON form, for the analytics
					// properties.
					var promoData = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(Service.PromoData, Formatting.None, Service.CSharpToJsonSettings));
					
					// An impression is tracked every time the tile is turned on, including on each
					// resume.
					Analytics.TrackEvent( MixpanelConstants.EventXPromoImpressionIconOnHomeScreen, promoData );
		            Promo.TurnContentOn(animated);
				}
			}
			else
			{
				DebugUtil.Log("ControllerState is not Visible. Promo cant turn content on.");
			}
		}
		
		void TurnPromoContentOff(bool animated)
		{
			DebugUtil.Log( string.Format("Controller.TurnPromoContentOff({0}) => ControllerState: {1}", animated, State) );
			Promo.TurnContentOff(PromoEnabled && animated);
		}
		#endregion
		
		/*! Dispatch web view event so that Gameplay understands what did the user tap on.*/
		public void OnWebViewCustomLink(string url)
		{
			DebugUtil.Log( "MelreDor.Controller -> OnWebViewCustomLink: " + url);
			if ( OnWebNavigation != null )
			{
				OnWebNavigation(url);
			}
		}

		public void ShowParentalLock( Action successAction, Action canceledOrFailedAction )
		{
			Controller.successAction = successAction;
			Controller.canceledOrFailedAction = canceledOrFailedAction;
			ParentalLock.Show( delegate(bool success) {
				var action = success ? Controller.successAction : Controller.canceledOrFailedAction;
				Controller.successAction = null;
				Controller.canceledOrFailedAction = null;
				if (action != null)
				{
					action();
				}
			});
		}

		private static Action successAction;
		private static Action canceledOrFailedAction;
	}
}
