using System.Collections;
using System.Collections.Immutable;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Configuration {
  /// <summary>
  /// The x-promo games with what this device knows of them: seen before, logo loaded.
  /// </summary>
  public class TLPXPromoStatefulConfig {
    public readonly ImmutableArray<XPromoGridButtonStatefulSettings> apps;
    public readonly XPromoSharedSettings shared;

    public TLPXPromoStatefulConfig(ImmutableArray<XPromoGridButtonStatefulSettings> apps, XPromoSharedSettings shared) {
      this.apps = apps;
      this.shared = shared;
    }

    /// <summary>
    /// The games, their logos asked for now.
    /// </summary>
    public Val<ImmutableArray<XPromoGridButtonStatefulSettings>> demandXPromoGridButtonGameList() {
      foreach (var app in apps) app.gameLogo.demand();
      return Ref.a(apps);
    }
  }

  public class XPromoGridButtonStatefulSettings {
    public readonly XPromoGridButtonSettings gridButtonSettings;
    /// <summary>
    /// A game is new until the player has opened it. Games in the first config a device loads are
    /// not new; games that come later are.
    /// </summary>
    public readonly PrefVal<bool> isNew;
    public readonly XPromoGameLogo gameLogo;

    public XPromoGridButtonStatefulSettings(XPromoGridButtonSettings gridButtonSettings, bool firstXPromoLoad) {
      this.gridButtonSettings = gridButtonSettings;
      isNew = PrefVal.player.boolean($"xpromo-new-{gridButtonSettings.bundleIdentifier}", !firstXPromoLoad);
      if (!PlayerPrefs.HasKey(isNew.key)) isNew.value = !firstXPromoLoad;
      gameLogo = new XPromoGameLogo(gridButtonSettings.logoUrl);
    }

    public override string ToString() => $"{gridButtonSettings} new: {isNew.value}";
  }

  /// <summary>
  /// A game's logo, fetched once when first asked for.
  /// </summary>
  public class XPromoGameLogo {
    public readonly string url;
    public readonly Future<Texture2D> textureFtr;
    readonly Promise<Texture2D> promise;
    bool demanded;

    public XPromoGameLogo(string url) {
      this.url = url;
      textureFtr = Future<Texture2D>.async(out promise);
    }

    public void demand() {
      if (demanded) return;
      demanded = true;
      ASync.StartCoroutine(load());
    }

    /// <summary>
    /// A failed fetch leaves the logo pending, so its place stays hidden.
    /// </summary>
    IEnumerator load() {
      var www = new WWW(url);
      yield return www;
      if (www.error == null) promise.complete(www.texture);
    }
  }
}
