/*
 * AppNextAd passes ready, load and show straight to its Java object. Each subclass gets that
 * object from the static "create" method of its own Java class, passing the ad id and listener.
 * The rewarded video turns the listener's onVideoEnded into adWatched.
 */
using System;
using com.beltelor.CalroRa.Android;
using com.beltelor.CalroRa.Android.Ads;
using com.beltelor.CalroRa.Android.Bindings;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public abstract class AppNextAd : Binding, IStandardInterstitial {
    protected AppNextAd(AndroidJavaObject java) : base(java) {}

    public bool ready => java.Call<bool>("ready");
    public void load() => java.Call("load");
    public void show() => java.Call("show");
  }

  public class AppNextInterstitial : AppNextAd {
    public AppNextInterstitial(
      string adId, IAppNextInterstitialAdListener adListener
    ) : base(new AndroidJavaClass(
      $"{AppNextAdNet.PACKAGE}.AppNextInterstitial"
    ).csjo("create", adId, adListener)) { }
  }

  public class AppNextRewardedVideo : AppNextAd, IStandardRewarded {
    public event Action<bool> adWatched;

    public AppNextRewardedVideo(
      string adId, IAppNextRewardedVideoAdListener adListener
    ) : base(new AndroidJavaClass(
      $"{AppNextAdNet.PACKAGE}.AppNextRewardedVideo"
    ).csjo("create", adId, adListener)) {
      // Raised only with true here, once for each video-ended callback, and subscribed for as long
      // as the listener lives.
      adListener.onVideoEnded += () => { adWatched?.Invoke(true); };
    }
  }
}
