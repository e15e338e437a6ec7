/*
 * Holds the controller prefab and the full list of advertisable games in an asset loaded from
 * Resources. tryLoadController loads that asset, keeps only games whose Android SKU is not
 * installed, instantiates the prefab, and wraps it in FallbackAdsController.Init. Static path
 * helpers map a SKU to its editor asset path and to its runtime resource path, which
 * loadTextureAsync uses to fetch the texture.
 */
using UnityEngine;
using System;
using System.Linq;

using JetBrains.Annotations;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Filesystem;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.CalroRa.Platform;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.LORVARELGame.FallbackAds
{
  /// <summary>
  /// Loaded from Resources at resourcesRuntimePath. It lists every game that can be advertised.
  /// </summary>
  public class FallbackAdsModule : ScriptableObject
  {
    public static readonly PathStr resourcesRuntimePath = PathStr.a("FallbackAdsModule");
    public static readonly PathStr resourcesRuntimeInterstitialSubDir = PathStr.a("FallbackInterstitials");
    public static readonly PathStr resourcesEditorInterstitialSubDir = BuildPaths.GENERATED_RESOURCES_DIR / resourcesRuntimeInterstitialSubDir;

    [NotNull] public FallbackAdsController fallbackController;
    [NotNull] public FallbackInterstitialRuntime[] interstitials;

    public static readonly PathStr resourcesEditorPath = BuildPaths.GENERATED_RESOURCES_DIR / PathStr.a($"{typeof(FallbackAdsModule).Name}.asset");
    /// <summary>
    /// The editor path names a .asset file under the generated resources dir; the runtime path has
    /// no extension, because Resources paths are given without one.
    /// </summary>
    public static PathStr interstitialEditorPath(string androidSku) => resourcesEditorInterstitialSubDir / $"{androidSku}.asset";
    public static PathStr interstitialRuntimePath(string androidSku) => resourcesRuntimeInterstitialSubDir / androidSku;

    public FallbackAdsController.Init createFallbackController(IPlatformPackageManager packageManager, LORVARELAnalytics analytics) {
      // The lazy Where runs, and queries the package manager, when Init copies the sequence into
      // its list in its constructor.
      var needFallbacks =
        interstitials.Where(interstitial => !packageManager.hasAppInstalled(interstitial.androidSKU));

      return new FallbackAdsController.Init(
        Instantiate(fallbackController), needFallbacks, analytics
      );
    }

    public static Option<FallbackAdsController.Init> tryLoadController(LORVARELAnalytics analytics) {
      // Empty when the asset is not in Resources, in which case no controller is created.
      var moduleOpt = Resources.Load<FallbackAdsModule>(resourcesRuntimePath.unityPath).opt();
      return moduleOpt.map(module =>
        module.createFallbackController(PlatformPackageManager.packageManager, analytics)
      );
    }
  }

  /// <summary>
  /// Serialized per-game data shipped in the module: the store link and the SKU, which also names
  /// the texture resource.
  /// </summary>
  [Serializable]
  public class FallbackInterstitialRuntime
  {
    [SerializeField] Url _link;
    [SerializeField] string _androidSKU;

    public Url link => _link;
    public string androidSKU => _androidSKU;

    public FallbackInterstitialRuntime(Url link, string androidSku) {
      _link = link;
      _androidSKU = androidSku;
    }

    /// <summary>
    /// Returns the Resources request together with a future holding either an error string or the
    /// loaded texture.
    /// </summary>
    public Tpl<ResourceRequest, Future<Either<string, Texture>>> loadTextureAsync() =>
      CalroRa.ResourceReference.ResourceReference.loadAsync<Texture>(FallbackAdsModule.interstitialRuntimePath(androidSKU));
  }
}
