using System;
using com.beltelor.CalroRa.Android.Bindings;
using com.beltelor.CalroRa.Functional;
using UnityEngine;

namespace com.beltelor.CalroRa.Android.Ads {
  /// <summary>
  /// The C# side of an ad SDK's Java listener interface: Java calls the subclass's methods by
  /// name, and they raise its events through invoke.
  /// </summary>
  public class BaseAdListener : AndroidJavaProxy {
    public BaseAdListener(string javaInterface) : base(javaInterface) { }

    /// <summary>
    /// Raises the event the getter gives, if it has handlers.
    /// </summary>
    public static void invoke(Fn<Action> evt) => evt()?.Invoke();
    public static void invoke<A>(Fn<Act<A>> evt, A a) => evt()?.Invoke(a);
    public static void invoke<A1, A2>(Fn<Act<A1, A2>> evt, A1 a1, A2 a2) => evt()?.Invoke(a1, a2);
  }

  public interface IStandardInterstitial {
    bool ready { get; }
    void load();
    void show();
  }

  public interface IStandardRewarded : IStandardInterstitial {
    /// <summary>
    /// True when the video was watched to the reward.
    /// </summary>
    event Action<bool> adWatched;
  }

  /// <summary>
  /// A banner of a Java ad bridge: load, then show or hide it.
  /// </summary>
  public class StandardBanner : Binding {
    public StandardBanner(AndroidJavaObject java) : base(java) { }
    public void load() => java.Call("load");
    public void setVisibility(bool visible) => java.Call("setVisibility", visible);
  }

  /// <summary>
  /// An interstitial of a Java ad bridge.
  /// </summary>
  public class StandardInterstitial : Binding, IStandardInterstitial {
    public StandardInterstitial(AndroidJavaObject java) : base(java) { }
    public bool ready => java.Call<bool>("ready");
    public void load() => java.Call("load");
    public void show() => java.Call("show");
  }
}
