using UnityEngine;

namespace com.beltelor.CalroRa.Platform {
  /// <summary>
  /// What the device knows of the apps installed on it.
  /// </summary>
  public interface IPlatformPackageManager {
    bool hasAppInstalled(string bundleIdentifier);
  }

  public static class PlatformPackageManager {
    public static IPlatformPackageManager packageManager =>
      Application.platform == RuntimePlatform.Android
        ? new AndroidPackageManager() : new NoPackageManager();

    /// <summary>
    /// Asks Android's package manager whether it knows the package.
    /// </summary>
    class AndroidPackageManager : IPlatformPackageManager {
      public bool hasAppInstalled(string bundleIdentifier) =>
        new AndroidJavaClass("com.beltelor.calrora.Packages").CallStatic<bool>("hasAppInstalled", bundleIdentifier);
    }

    /// <summary>
    /// Elsewhere no app is known to be installed.
    /// </summary>
    class NoPackageManager : IPlatformPackageManager {
      public bool hasAppInstalled(string bundleIdentifier) => false;
    }
  }
}
