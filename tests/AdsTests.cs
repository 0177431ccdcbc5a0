/*
 * Checks AdsManager on the example's "Game" level. Each test starts from a fresh load and may set
 * the network classes' fill flags or AdsManager fields before the first frame. It then types
 * frames and reads which networks printed "interstitial shown". Frames are 0.02 s long, so "frames
 * 101" lets 2.02 s pass.
 */
using ChartboostSDK;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityStandIn;
using Xunit;

public class AdsTests : Play {
	[Fact]
	public void NetworksAreSetUpAtStartAndSwitch() {
		var text = Type("frames 1");
		Assert.Contains("[ads] AdMob banner example-banner loaded: SmartBanner at Bottom", text);
		Assert.Contains("[ads] AdBuddiz caching for publisher example-publisher, log level Info", text);
		Assert.True(Chartboost.hasInterstitial(CBLocation.Default));
		Assert.True(Advertisement.isReady());
		Assert.True(AdsManager.Instance.AdsEnabled);
		AdsManager.Instance.DisableAds();
		Assert.Contains("[ads] AdMob banner example-banner destroyed", Type());
		Assert.False(AdsManager.Instance.AdsEnabled);
		AdsManager.Instance.EnableAds();
		Assert.True(AdsManager.Instance.AdsEnabled);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void EditorSwitchesAdsOff(bool banner) {
		// Taken before Reset, which empties Engine.levels. The new "Game" level runs the same
		// build and then sets useAdMobBanner, which Engine.Load does before any Awake.
		var game = Engine.levels[0].build;
		Engine.Reset();
		Engine.editor = true;
		Engine.levels.Add(("Game", () => { game(); All<AdsManager>()[0].useAdMobBanner = banner; }));
		Application.LoadLevel("Game");
		Assert.Equal(banner, Type("frames 1").Contains("[ads] AdMob banner example-banner destroyed"));
		Assert.False(AdsManager.Instance.AdsEnabled);
		Assert.False(AdsManager.Instance.enabled);
		Assert.False(Advertisement.isReady());
	}

	[Fact]
	public void InterstitialsRotate() {
		var text = Type("frames 1");
		for (int i = 0; i < 5; i++) {
			AdsManager.Instance.ShowInterstitial();
			// Each round waits 2.02 s so the next ask is not held back; five asks cycle through
			// four networks and come back to Chartboost.
			text += Type("frames 101");
		}
		Assert.Equal("Chartboost, Unity Ads, AdBuddiz, AdMob, Chartboost", Shows(text));
		Assert.False(Engine.quit);
	}

	[Fact]
	public void DryNetworksPassAndTheDelayHolds() {
		Chartboost.fill = Advertisement.fill = AdBuddizBinding.fill = false;
		Type("frames 1");
		AdsManager.Instance.ShowInterstitial();
		Assert.Contains("[ads] AdMob interstitial shown", Type());
		// An ask 99 frames after the first show comes too soon and is refused, while one made two
		// frames later shows.
		Type("frames 99");
		AdsManager.Instance.ShowInterstitial();
		Assert.DoesNotContain("[ads]", Type("frames 2"));
		AdsManager.Instance.ShowInterstitial();
		Assert.Contains("[ads] AdMob interstitial shown", Type());
	}

	[Fact]
	public void InterstitialsComeOnTheTimerAndLevelLoads() {
		AdsManager.Instance.showInterstitialOnTimer = true;
		AdsManager.Instance.interstitialTime = 3;
		Assert.Equal("Chartboost", Shows(Type("frames 275")));
		Assert.Equal("Unity Ads", Shows(Type("load Settings")));
		AdsManager.Instance.showInterstitialOnTimer = false;
		Type("frames 101");
		Assert.Equal("AdBuddiz", Shows(Type("load Levels")));
	}

	[Fact]
	public void OneInterstitialForEachPause() {
		// Die pauses the game through GameMenu.OnEnd and brings exactly one interstitial; loading
		// "Levels" then clears pause through MApplication.OnLevelWasLoaded.
		Assert.Equal("Chartboost", Shows(Die()));
		Assert.True(MApplication.instance.pause);
		Assert.Contains("pause False", Type("load Levels", "frames 1"));
	}

	[Theory]
	[InlineData("Chartboost")]
	[InlineData("AdBuddiz")]
	[InlineData("AdMob")]
	public void ClosingAnExitAdQuits(string network) {
		// With Unity Ads dry and only the named network filled, that network's exit ad shows and
		// the program quits.
		AdsManager.Instance.exitAds = true;
		Chartboost.fill = network == "Chartboost";
		Advertisement.fill = false;
		AdBuddizBinding.fill = network == "AdBuddiz";
		Type("frames 1");
		AdsManager.Instance.ShowInterstitial();
		Assert.Contains("[ads] " + network + " interstitial shown", Type());
		Assert.True(Engine.quit);
	}
}
