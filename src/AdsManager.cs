/*
 * Runs one persistent ad controller that shows an AdMob banner at the bottom of the screen and
 * rotates interstitials among Chartboost, Unity Ads, AdBuddiz and AdMob. Awake claims the static
 * Instance and turns ads on, or off inside the editor. Start registers the SDK close callbacks and
 * caches or initializes each interstitial source. ShowInterstitial is called on certain scene
 * loads, on a repeating timer, on pause and by other scripts, and a two-second cooldown advanced
 * in Update spaces those calls out. When exitAds is set, closing an AdMob, AdBuddiz or Chartboost
 * interstitial quits the application.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using ChartboostSDK;

public class AdsManager : MonoBehaviour {
	
	private BannerView bannerView;
	private InterstitialAd interstitial;
	
	public string AdbuddizID;
	
	public string BannerAndroidID;
	public string InterstitialAndroidID;

	[HideInInspector]
	public string BannerIosID;
	[HideInInspector]
	public string InterstitialIosID;
	
	// use this to turn on ads in GameController
	private bool adsEnabled = false;
	public bool AdsEnabled{
		get{return adsEnabled;}
	}
	
	/// <summary>
	/// Per-source state written by the Enable and Disable helpers; adMobBannerEnabled also makes
	/// sure bannerView is destroyed only after it was created.
	/// </summary>
	private bool adMobBannerEnabled = false;
	private bool adBuddizInterEnabled = false;
	private bool AdMobInterEnabled = false;
	private bool ChartboostInterEnabled = false;
	private bool UnityAdsInterEnabled = false;
	
	public string UnityAdsId = string.Empty;
	
	/// <summary>
	/// showAds decides whether Awake enables ads. Each use* switch gates its SDK setup in Start and
	/// is checked again on every ShowInterstitial call.
	/// </summary>
	public bool showAds = true;
	public bool useAdMobBanner = true;
	public bool useAdBuddizInterstitial = true;
	public bool useAdMobInterstitial = true;
	public bool useChartboostInterstitial = true;
	public bool useUnityAdsInterstitial = true;
	[HideInInspector]
	public bool exitAds = false;
	[HideInInspector]
	public bool firstScreenAds = false;
	/// <summary>
	/// False tells Update to start loading a new AdMob interstitial on its next frame. It is set
	/// when a load starts and cleared right after a show, so a loaded ad is kept until it is used.
	/// </summary>
	[HideInInspector]
	public bool interstitialRequested = false;
	
	/// <summary>
	/// With interstitialTime at 0, the timer fires every second frame, but the cooldown still
	/// limits real shows to one every two seconds.
	/// </summary>
	[HideInInspector]
	public bool showInterstitialOnTimer = false;
	/// <summary>
	/// Latch so that one pause shows at most one interstitial; it is rearmed when the pause flag
	/// goes false.
	/// </summary>
	private bool interstitialShownInPause = false;
	[HideInInspector]
	public float interstitialTime = 0;
	private float timer = 0f;
	
	public bool showInterstitialOnLwasL = true;
	
	public static AdsManager Instance{
		get;
		set;
	}
	
	/// <summary>
	/// Only the banner starts loading here; the interstitial helpers just set flags.
	/// </summary>
	public void EnableAds(){
		EnableAdMobBanner();
		EnableAdbuddizInter();
		EnableAdMobInter();
		EnableUnityAdsInter();
		EnableChartboostInter();
		adsEnabled = true;
	}
	
	public void DisableAds(){
		DisableAdMobBanner();
		DisableAdbuddizInter();
		DisableAdMobInter();
		DisableChartboostInter();
		DisableUnityAdsInter();
		adsEnabled = false;
	}
	
	void EnableAdbuddizInter(){
		if (useAdBuddizInterstitial){
			adBuddizInterEnabled = true;
		}
	}
	
	void EnableChartboostInter(){
		if (useChartboostInterstitial){
			ChartboostInterEnabled = true;
		}
	}
	
	void EnableUnityAdsInter(){
		if (useUnityAdsInterstitial){
			UnityAdsInterEnabled = true;
		}
	}
	
	void DisableAdMobBanner(){
		if (adMobBannerEnabled){
			bannerView.Destroy();
			adMobBannerEnabled = false;
		}
	}
	
	void DisableAdbuddizInter(){
		adBuddizInterEnabled = false;
	}
	
	void DisableChartboostInter(){
		ChartboostInterEnabled = false;
	}
	
	void DisableUnityAdsInter(){
		UnityAdsInterEnabled = false;
	}
	
	void EnableAdMobBanner(){
		if(useAdMobBanner){
			RequestBanner();
			adMobBannerEnabled = true;
		}
	}
	
	void EnableAdMobInter(){
		if(useAdMobInterstitial){
			AdMobInterEnabled = true;
		}
	}
	
	void DisableAdMobInter(){
		AdMobInterEnabled = false;
	}	
	
	/// <summary>
	/// The first instance survives scene loads. In the editor the banner is created and then
	/// destroyed at once, and the component is disabled, so Start and Update never run there and no
	/// SDK is initialized. Destroy(this) removes only the duplicate component, not its GameObject.
	/// </summary>
	void Awake () {
		if(Instance == null){
			GameObject.DontDestroyOnLoad (gameObject ) ;
			Instance = this;
			if (showAds){
				EnableAds();
			}
			if (Application.isEditor){
				DisableAds();
				this.enabled = false;
			}
		} else {
			Destroy (this);
		}
	}
	
	/// <summary>
	/// Asks AdBuddiz and Chartboost to cache an ad so that one can be ready by the first
	/// ShowInterstitial; the AdMob interstitial is loaded from Update instead.
	/// </summary>
	void Start () {
		if (useAdBuddizInterstitial){
			EnableAdbuddizInter();
			AdBuddizBinding.SetLogLevel (AdBuddizBinding.ABLogLevel.Info);
			AdBuddizBinding.SetAndroidPublisherKey (AdbuddizID);
			AdBuddizManager.didHideAd += DidHideAd;
			AdBuddizBinding.CacheAds ();
		}
		if (useAdMobInterstitial){
			EnableAdMobInter();
		}
		if (useChartboostInterstitial){
			EnableChartboostInter();
			Chartboost.didDismissInterstitial += didChartboost;
			Chartboost.didCloseInterstitial += didChartboost;
			Chartboost.cacheInterstitial (CBLocation.Default);
		}
		if (useUnityAdsInterstitial){
			EnableUnityAdsInter();
			UnityEngine.Advertisements.Advertisement.Initialize (UnityAdsId, false);
		}
	}
	
	/// <summary>
	/// Seconds since the last ShowInterstitial attempt. It starts equal to maxDelay so the first
	/// call gets through.
	/// </summary>
	float delay = 2f;
	float maxDelay = 2f;
	
	/// <summary>
	/// Tries the sources in a fixed order, marks each one as tried whether or not it had an ad, and
	/// returns on the first that shows. If Chartboost shows, the next call skips it and starts at
	/// Unity Ads, then AdBuddiz, then AdMob; a call that reaches the end resets every mark, so the
	/// cycle restarts with Chartboost.
	/// </summary>
	public void ShowInterstitial(){
		if (adsEnabled){
			if (delay < maxDelay)
				return;

			// The cooldown restarts on every attempt, even one where no source had an ad.
			delay = 0f;
			if (useChartboostInterstitial && !chartboostInterShown){
				chartboostInterShown = true;
				if (Chartboost.hasInterstitial(CBLocation.Default)){
					Chartboost.showInterstitial (CBLocation.Default);
					return;
				}
			}
			
			if (useUnityAdsInterstitial && !unityadsInterShown){
				unityadsInterShown = true;
				if (UnityEngine.Advertisements.Advertisement.isReady()){
					UnityEngine.Advertisements.Advertisement.Show ();
					return;
				}
			}
			
			if (useAdBuddizInterstitial && !adbuddizInterShown){
				adbuddizInterShown = true;

				if (AdBuddizBinding.IsReadyToShowAd()){

					AdBuddizBinding.ShowAd ();
					return;
				}
			}
			
			if (useAdMobInterstitial && !admobInterShown){
				admobInterShown = true;
				// interstitial is created by RequestInterstitial from Update, so the AdMob branch
				// depends on Update having run first.
				if (interstitial.IsLoaded()){
					interstitial.Show();
					interstitialRequested = false;
				}
			}
			chartboostInterShown = false;
			admobInterShown = false;
			unityadsInterShown = false;
			adbuddizInterShown = false;
		}
	}
	
	void Update () {
		if (adsEnabled){
			if (delay < maxDelay)
				delay += Time.deltaTime;

			if (useAdMobInterstitial){
				if (!interstitialRequested){
					RequestInterstitial();
					interstitialRequested = true;
				}
			}
			if (showInterstitialOnTimer){
				if (timer > interstitialTime){
					timer = 0f;
					ShowInterstitial();
				} else {
					timer += Time.deltaTime;
				}
			}
		
			if (MApplication.instance.pause){
				if (!interstitialShownInPause){
					interstitialShownInPause = true;
					ShowInterstitial();
				}
			} else {
				interstitialShownInPause = false;
			}
		}
	}

	/// <summary>
	/// Only scenes named exactly "Settings" or "Levels" trigger an interstitial here, and the
	/// cooldown still applies.
	/// </summary>
	void OnLevelWasLoaded(){
		if (showInterstitialOnLwasL){
			if (Application.loadedLevelName == "Settings" || Application.loadedLevelName == "Levels"){
				ShowInterstitial();
			}
		}
	}
	
	void RequestBanner(){
	    // Create a smart banner at the bottom of the screen.
	    bannerView = new BannerView(BannerAndroidID, AdSize.SmartBanner, AdPosition.Bottom);
	    // Load the banner with an ad request.
	    bannerView.LoadAd(createAdRequest());
		
	}
	
	/// <summary>
	/// Runs each time interstitialRequested is false; it replaces the previous ad object and
	/// subscribes the close handler on the new one.
	/// </summary>
	void RequestInterstitial(){

	    // Destroy the previous interstitial before creating a new one.
	    if (interstitial != null)
	        interstitial.Destroy();

	    // Create an interstitial.
	    interstitial = new InterstitialAd(InterstitialAndroidID);
		
		interstitial.AdClosed+= HandleInterstitialClosed;
		
	    // Load an interstitial ad.
	    interstitial.LoadAd(createAdRequest());
	}
	
	// Returns an ad request with custom ad targeting.
	AdRequest createAdRequest() {
	     // Every banner and interstitial request is built the same way, with the same test devices
	     // and targeting values.
	     return new AdRequest.Builder()
	                .AddTestDevice(AdRequest.TestDeviceSimulator)
	                .AddTestDevice("0123456789ABCDEF0123456789ABCDEF")
	                .AddKeyword("game")
	                .SetGender(Gender.Male)
	                .SetBirthday(new System.DateTime(1985, 1, 1))
	                .TagForChildDirectedTreatment(false)
	                .AddExtra("color_bg", "9B30FF")
	                .Build();
	}

	/// <summary>
	/// Removes the SDK callbacks that Start added, so a disabled manager no longer reacts when an
	/// ad closes.
	/// </summary>
	void OnDisable(){
		AdBuddizManager.didHideAd -= DidHideAd;

		Chartboost.didDismissInterstitial -= didChartboost;
		Chartboost.didCloseInterstitial -= didChartboost;
	}


	public void HandleInterstitialClosed(object sender, System.EventArgs args) {
		if (exitAds){
			Application.Quit();
		}
	}

	void DidHideAd(){
		if (exitAds){
			Application.Quit();
		}
	}

	bool chartboostInterShown = false;
	bool admobInterShown = false;
	bool unityadsInterShown = false;
	bool adbuddizInterShown = false;

	/// <summary>
	/// One handler serves both the Chartboost dismiss event and the Chartboost close event.
	/// </summary>
	void didChartboost(CBLocation location){
		if (exitAds){
			Application.Quit();
		}
	}
}
