// Stand-in for the RevMob Unity SDK: a session started with the app id, whose banners,
// fullscreens and rewarded videos answer by messages sent by name to the callback object.
using System.Collections.Generic;
using Sdk;
using UnityEngine;

public class RevMob {
  readonly string callbackObject;

  RevMob(string callbackObject) { this.callbackObject = callbackObject; }

  public static RevMob Start(Dictionary<string, string> appIds, string gameObjectName) {
    var revmob = new RevMob(gameObjectName);
    AdSdk.after(0, () => revmob.send("SessionIsStarted"));
    return revmob;
  }

  internal void send(string message) {
    var go = GameObject.Find(callbackObject);
    if (go != null) Engine.send(go, message);
  }

  AdUnit loaded(string kind, string received, string failed) {
    var unit = new AdUnit("revmob", kind);
    unit.load(ok => send(ok ? received : failed));
    return unit;
  }

  public RevMobBanner CreateBanner(int x, int y, int width, int height) =>
    new RevMobBanner(loaded("banner", "BannerDidReceive", "BannerDidFail"));
  public RevMobFullscreen CreateFullscreen() =>
    new RevMobFullscreen(this, loaded("fullscreen", "FullscreenDidReceive", "FullscreenDidFail"));
  public RevMobFullscreen CreateRewardedVideo() =>
    new RevMobFullscreen(this, loaded("rewarded", "RewardedVideoDidReceive", "RewardedVideoDidFail"));
}

public class RevMobBanner {
  internal RevMobBanner(AdUnit unit) { }
  /// <summary>
  /// Empty here; the real banner appears on screen.
  /// </summary>
  public void Show() { }
  public void Hide() { }
  public void Release() { }
}

public class RevMobFullscreen {
  readonly RevMob revmob;
  readonly AdUnit unit;
  internal RevMobFullscreen(RevMob revmob, AdUnit unit) { this.revmob = revmob; this.unit = unit; }
  public void Show() => unit.show(() => { }, () => { });
  public void ShowRewardedVideo() => unit.show(() => { }, () => revmob.send("RewardedVideoDidComplete"));
  public void Release() { }
}
