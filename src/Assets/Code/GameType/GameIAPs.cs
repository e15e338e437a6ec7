/*
 * Serializable block of the two store purchases every game type carries, no-ads and full game,
 * with default SKUs, titles and prices in euro cents (149 is 1.49 euro). all builds a fresh array
 * on each read, named "GameIAPs.noAds" and "GameIAPs.fullGame", and OnValidate validates each
 * entry.
 */
using System;
using AdvancedInspector;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.CalroRa.Components.Interfaces;

namespace Assets.Code.GameType {
  [AdvancedInspector.AdvancedInspector, Serializable]
  public class GameIAPs : IMB_OnValidate {
    public IAP noAds = new IAP {
      androidSku = "no_ads",
      defaultLanguageListing = new IAPListing {
        title = "Turn Ads Off - Forever!"
      },
      priceEuroCents = 149
    };

    public IAP fullGame = new IAP {
      androidSku = "all_content",
      defaultLanguageListing = new IAPListing {
        title = "Unlock All Content - Full Game Experience!"
      },
      priceEuroCents = 599
    };

    public UnvalidatedIAP[] all => new[] {
      new UnvalidatedIAP($"{nameof(GameIAPs)}.{nameof(noAds)}", noAds),
      new UnvalidatedIAP($"{nameof(GameIAPs)}.{nameof(fullGame)}", fullGame)
    };

    public void OnValidate() {
      foreach (var iap in all) iap.iap.onValidate();
    }
  }
}
