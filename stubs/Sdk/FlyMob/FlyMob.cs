// Stand-in for the FlyMob Unity SDK: settings, and interstitials telling their listener.
using Sdk;

public static class FlyMob {
  public const string VERSION = "stand-in";
  static bool dnt, coppa, debugMode, testing;
  public static void SetDnt(bool v) => dnt = v;
  public static bool IsDnt() => dnt;
  public static void SetCoppa(bool v) => coppa = v;
  public static bool IsCoppa() => coppa;
  public static void SetDebugMode(bool v) => debugMode = v;
  public static bool IsDebugMode() => debugMode;
  public static void SetTesting(bool v) => testing = v;
  public static bool IsTesting() => testing;
}

public interface IFlyMobInterstitialListener {
  void FlyMobInterstitialLoaded();
  void FlyMobInterstitialFailed();
  void FlyMobInterstitialShown();
  void FlyMobInterstitialClicked();
  void FlyMobInterstitialClosed();
  void FlyMobInterstitialExpired();
}

public class FlyMobInterstitial {
  readonly AdUnit unit;
  IFlyMobInterstitialListener listener;

  public FlyMobInterstitial(int zoneId) { unit = new AdUnit("flymob", zoneId.ToString()); }

  public void AddListener(IFlyMobInterstitialListener l) => listener = l;
  public void Load() => unit.load(ok => {
    if (ok) listener?.FlyMobInterstitialLoaded(); else listener?.FlyMobInterstitialFailed();
  });
  public bool IsLoaded() => unit.loaded;
  public void Show() => unit.show(() => listener?.FlyMobInterstitialShown(), () => listener?.FlyMobInterstitialClosed());
  public void OnDestroy() => listener = null;
}
