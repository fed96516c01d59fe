/*
 * Checks ads and in-app purchases from a fresh start by reading prefs, shown text and the lines
 * logged after each click.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests : Play
{
    [Fact]
    public void InterstitialOnEveryCallAfterTheFirstUnlessPremium()
    {
        // The count is already 1 after the menu loads, and each interstitial adds one.
        Assert.Equal(1, PlayerPrefs.GetInt("ads_count"));
        Assert.Contains("show INTERSTITIAL", Do("click Ads.ShowAds"));
        Assert.Equal(2, PlayerPrefs.GetInt("ads_count"));
        PlayerPrefs.SetInt("premium", 1);
        Assert.DoesNotContain("show INTERSTITIAL", Do("click Ads.ShowAds"));
        Assert.Equal(2, PlayerPrefs.GetInt("ads_count"));
        Assert.True(Ads.instance.IsRewardLoading());
        // A reward of 10 reaches both the money text and prefs, 110 here.
        Assert.Contains("show REWARDED_VIDEO", Do("click Ads.ShowReward 10"));
        Assert.Equal("110", Text("textMoney"));
        Assert.Equal(110, PlayerPrefs.GetInt("money"));
    }

    [Fact]
    public void StoreSellsOnlyPaidPurchasesAndRestoresOnApplePlatforms()
    {
        // Without approvePurchases the purchase fails and premium stays 0.
        string log = Do("click Purchaser.BuyConsumable", "wait 0.1");
        Assert.Contains("OnPurchaseFailed", log);
        Assert.Equal(0, PlayerPrefs.GetInt("premium"));

        UnityPurchasing.approvePurchases = true;
        log = Do("click Purchaser.BuyConsumable", "click Purchaser.BuyNonConsumable", "click Purchaser.BuySubscription", "wait 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt("premium"));
        Assert.Contains("ProcessPurchase: PASS. Product: 'noadsknightbrawl'", log);
        Assert.Contains("ProcessPurchase: PASS. Product: 'subscription'", log);

        Assert.Contains("Not supported on this platform", Do("click Purchaser.RestorePurchases"));
        // Set after start-up because the platform is read when restore is called; Play's
        // constructor clears it again for the next test.
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", "IPhonePlayer");
        Assert.Contains("RestorePurchases continuing: False", Do("click Purchaser.RestorePurchases", "wait 0.1"));
    }
}
