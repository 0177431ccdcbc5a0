// Stand-in for the four ad network SDKs (AdMob, Chartboost, AdBuddiz, Unity Ads): no ad service is
// reached. Each network has an interstitial ready once it is set up; showing one prints a line and
// closes it at once. Each network's public static switch `fill`, on by default, lets a test make it
// run dry.
using System;

namespace GoogleMobileAds.Api {

	public enum AdSize { SmartBanner }

	public enum AdPosition { Bottom }

	public enum Gender { Male }

	public class AdRequest {
		public const string TestDeviceSimulator = "SIMULATOR";

		// Its calls give back the builder; nothing is sent anywhere.
		public class Builder {
			public Builder AddTestDevice(string deviceId) => this;
			public Builder AddKeyword(string keyword) => this;
			public Builder SetGender(Gender gender) => this;
			public Builder SetBirthday(DateTime birthday) => this;
			public Builder TagForChildDirectedTreatment(bool tag) => this;
			public Builder AddExtra(string key, string value) => this;
			public AdRequest Build() => new AdRequest();
		}
	}

	public class BannerView {
		string unitId;
		AdSize size;
		AdPosition position;

		public BannerView(string unitId, AdSize size, AdPosition position) {
			this.unitId = unitId;
			this.size = size;
			this.position = position;
		}

		public void LoadAd(AdRequest request) {
			Console.WriteLine("[ads] AdMob banner " + unitId + " loaded: " + size + " at " + position);
		}

		public void Destroy() {
			Console.WriteLine("[ads] AdMob banner " + unitId + " destroyed");
		}
	}

	public class InterstitialAd {
		public static bool fill = true;
		bool loaded;

		public event EventHandler AdClosed;

		/// <summary>
		/// The unit ID is ignored here, whereas the Google Mobile Ads SDK uses it to choose which
		/// ad unit is loaded.
		/// </summary>
		public InterstitialAd(string unitId) {
		}

		public void LoadAd(AdRequest request) {
			loaded = true;
		}

		public bool IsLoaded() => loaded && fill;

		// Shows once.
		public void Show() {
			if (!IsLoaded())
				return;
			loaded = false;
			Console.WriteLine("[ads] AdMob interstitial shown");
			AdClosed?.Invoke(this, EventArgs.Empty);
		}

		public void Destroy() {
			loaded = false;
		}
	}
}

namespace ChartboostSDK {

	public class CBLocation {
		public static CBLocation Default { get; } = new CBLocation();
	}

	public static class Chartboost {
		public static bool fill = true;
		static bool cached;

		public static event Action<CBLocation> didDismissInterstitial, didCloseInterstitial;

		public static void cacheInterstitial(CBLocation location) {
			cached = true;
		}

		public static bool hasInterstitial(CBLocation location) => cached && fill;

		public static void showInterstitial(CBLocation location) {
			if (!hasInterstitial(location))
				return;
			Console.WriteLine("[ads] Chartboost interstitial shown");
			didDismissInterstitial?.Invoke(location);
			didCloseInterstitial?.Invoke(location);
		}
	}
}

namespace UnityEngine.Advertisements {

	public static class Advertisement {
		public static bool fill = true;
		static bool initialized;

		/// <summary>
		/// The game ID and test mode are ignored here, whereas Unity Ads uses the game ID to
		/// identify the game and test mode to serve test ads instead of live ones.
		/// </summary>
		public static void Initialize(string gameId, bool testMode) {
			initialized = true;
		}

		public static bool isReady() => initialized && fill;

		// Unity Ads has no close event here.
		public static void Show() {
			if (isReady())
				Console.WriteLine("[ads] Unity Ads interstitial shown");
		}
	}
}

public static class AdBuddizBinding {
	public enum ABLogLevel { Info }

	public static bool fill = true;
	static bool cached;
	static string publisherKey;
	static ABLogLevel logLevel;

	public static void SetLogLevel(ABLogLevel level) {
		logLevel = level;
	}

	public static void SetAndroidPublisherKey(string key) {
		publisherKey = key;
	}

	public static void CacheAds() {
		cached = true;
		Console.WriteLine("[ads] AdBuddiz caching for publisher " + publisherKey + ", log level " + logLevel);
	}

	public static bool IsReadyToShowAd() => cached && fill;

	public static void ShowAd() {
		if (!IsReadyToShowAd())
			return;
		Console.WriteLine("[ads] AdBuddiz interstitial shown");
		AdBuddizManager.Hide();
	}
}

public static class AdBuddizManager {
	public static event Action didHideAd;

	internal static void Hide() {
		didHideAd?.Invoke();
	}
}
