using System;
using com.beltelor.CalroRa.Logger;

namespace com.beltelor.LORVARELGame.Purchases {
  /// <summary>
  /// How a product is listed in the store.
  /// </summary>
  [Serializable]
  public class IAPListing {
    public string title;
  }

  /// <summary>
  /// A product sold in the store, as the game data sets it up.
  /// </summary>
  [Serializable]
  public class IAP {
    public string androidSku;
    public IAPListing defaultLanguageListing = new IAPListing();
    public int priceEuroCents;

    /// <summary>
    /// The game runs on Android only.
    /// </summary>
    public string skuForCurrentPlatform => androidSku;

    /// <summary>
    /// Logs an error for a product the store could not list.
    /// </summary>
    public void onValidate() {
      if (string.IsNullOrEmpty(androidSku)) Log.error($"{this}: no Android SKU");
      if (string.IsNullOrEmpty(defaultLanguageListing?.title)) Log.error($"{this}: no title");
    }

    public override string ToString() => $"IAP({androidSku})";
  }

  /// <summary>
  /// A pack of currency: the amount bought and the extra amount given with it.
  /// </summary>
  [Serializable]
  public class IAPWithAmountAndExtraAmount : IAP {
    public int amount, extraAmount;
  }

  /// <summary>
  /// A product with the path of the game data it comes from, before it is checked.
  /// </summary>
  public struct UnvalidatedIAP {
    public readonly string name;
    public readonly IAP iap;

    public UnvalidatedIAP(string name, IAP iap) {
      this.name = name;
      this.iap = iap;
    }
  }
}
