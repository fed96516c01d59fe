/*
 * Wraps the Appodeal SDK for interstitial and rewarded video ads. On start it initializes both ad
 * types, registers itself as the callback listener for each, and tries an interstitial.
 * Interstitials are skipped for premium players, and skipped on the first call on a device, using
 * values kept in PlayerPrefs. When a rewarded video finishes, the pending reward is added to the
 * saved money.
 */
using UnityEngine;
using UnityEngine.UI;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

public class Ads : MonoBehaviour, IRewardedVideoAdListener, IInterstitialAdListener
{
    /// <summary>
    /// Set in Awake so other scripts can reach it; a later Ads object overwrites it.
    /// </summary>
    public static Ads instance;
    private int reward;


    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Appodeal.initialize("YOUR_APPODEAL_APP_KEY", Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO, false);
        Appodeal.setRewardedVideoCallbacks(this);
        Appodeal.setInterstitialCallbacks(this);
        ShowAds();
    }

    public void ShowReward(int reward)
    {
        // Stored here because the amount is only applied later, in onRewardedVideoFinished; a
        // second call before that callback replaces it.
        this.reward = reward;
        Appodeal.show(Appodeal.REWARDED_VIDEO);
    }
    public void ShowAds()
    {
        if(PlayerPrefs.GetInt("premium", 0) == 1)
        {
            return;
        }
        int count = PlayerPrefs.GetInt("ads_count", 0);
        // The counter starts at zero, so the first call on a device only raises it to 1 and shows
        // nothing; every later call shows an interstitial.
        if(count != 0)
        {
            Appodeal.show(Appodeal.INTERSTITIAL);
        }
        count++;
        PlayerPrefs.SetInt("ads_count", count);
    }
    
    #region rewardAds
    public void onRewardedVideoLoaded(bool precache)
    {
        
    }

    public void onRewardedVideoFailedToLoad()
    {
        
    }

    public void onRewardedVideoShown()
    {
        
    }

    public void onRewardedVideoFinished(double amount, string name)
    {
        // Falls back to ItemInfo's default money when no money key is saved yet: a default of 100
        // and a reward of 50 saves 150.
        PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money", ItemInfo.instance.defaultMoney) + reward);
        MenuScene.instance.UpdateMoney();
    }

    public void onRewardedVideoClosed(bool finished)
    {
        
    }

    public void onRewardedVideoExpired()
    {
        
    }
    #endregion
    #region betw
    public void onInterstitialLoaded(bool isPrecache)
    {
        
    }

    public void onInterstitialFailedToLoad()
    {
        
    }

    public void onInterstitialShown()
    {
        
    }

    public void onInterstitialClosed()
    {
        
    }

    public void onInterstitialClicked()
    {
        
    }

    public void onInterstitialExpired()
    {
        
    }
    public bool IsRewardLoading()
    {
        return Appodeal.isLoaded(Appodeal.REWARDED_VIDEO);
    }
    #endregion
}
