/*
 * Editor-side list of every interstitial, each with its texture, Android SKU and store link,
 * created from the Build asset menu. Two inspector actions on each entry set the link to the
 * Google Play page for its SKU or open the current link in a browser.
 */
using UnityEngine;
using JetBrains.Annotations;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Filesystem;
using com.beltelor.CalroRa.Data.typeclasses;

namespace com.beltelor.LORVARELGame.FallbackAds
{
  [CreateAssetMenu(menuName = "Build/FallbackAds/Fallback Ads Full List")]
  public class FallbackInterstitialList : ScriptableObject
  {
    [SerializeField, NotNull]
    FallbackInterstitialEditor[] interstitialEditorList;

    public FallbackInterstitialEditor[] interstitialsEditor => interstitialEditorList;
  }

  [System.Serializable]
  public class FallbackInterstitialEditor
  {
    [SerializeField, NotNull] Texture _texture;
    [SerializeField] string _androidSKU;
    [SerializeField] Url _link;

    public Texture texture => _texture;
    public string androidSKU => _androidSKU;
    public Url link => _link;

    /// <summary>
    /// Builds the Google Play details URL from the SKU, so the SKU must be set before this action
    /// is used.
    /// </summary>
    [UsedImplicitly, AdvancedInspector.Inspect]
    void setLinkToGooglePlay() => _link = new Url($"https://play.google.com/store/apps/details?id={_androidSKU.s()}");

    [AdvancedInspector.Inspect, UsedImplicitly]
    void visitLink() => Application.OpenURL((string) _link);
  }
}
