// TEMPORARY until the core branch lands with the purchase types: delete this file then.
using System;

namespace com.beltelor.LORVARELGame.Purchases {
  [Serializable] public class IAPListing { public string title; }
  [Serializable] public class IAP {
    public string androidSku;
    public IAPListing defaultLanguageListing = new IAPListing();
    public int priceEuroCents;
    public void onValidate() { }
  }
}
