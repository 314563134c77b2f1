using System;
using Ads;
using HM;

/// <summary>
/// Shows fullscreen and rewarded ads at the game's places through the ad network, and tells the game when a
/// fullscreen ad starts and finishes so it can pause its music.
/// </summary>
public class AdsManager : HMSingleton<AdsManager>
{
    private const string kRewardedPlace = "p_rewarded";

    public static event Action OnFullscreenStarted;
    public static event Action OnFullscreenFinished;

    public bool IsRewardedAdAvailable()
    {
        return AdNetwork.IsReady(kRewardedPlace);
    }

    /// <summary>The callback gets the place and whether the video was watched to the end.</summary>
    public void StartRewardedAd(Action<string, bool> onFinished)
    {
        ShowAd(kRewardedPlace, viewed => onFinished(kRewardedPlace, viewed));
    }

    /// <summary>Shows the place's ad when one is ready; false when none is.</summary>
    public bool StartAdAtPlace(string place)
    {
        if (!AdNetwork.IsReady(place))
            return false;
        ShowAd(place, null);
        return true;
    }

    public void CancelAllAds()
    {
        AdNetwork.CancelAll();
    }

    private void ShowAd(string place, Action<bool> onFinished)
    {
        OnFullscreenStarted?.Invoke();
        AdNetwork.Show(place, viewed =>
        {
            OnFullscreenFinished?.Invoke();
            onFinished?.Invoke(viewed);
        });
    }
}
