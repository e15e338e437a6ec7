using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.LORVARELGame.Analytics;
using GooglePlayBilling;

namespace com.beltelor.LORVARELGame {
  /// <summary>
  /// The game's in-app billing: what the store says the user owns.
  /// </summary>
  public interface ITLPIAB {
    /// <summary>
    /// Completes when the store has set up: Some when billing works on the device.
    /// </summary>
    Future<Option<Unit>> billingSupported { get; }
    /// <summary>
    /// Whether the user owns the product now.
    /// </summary>
    IRxVal<bool> purchaseState(string sku);
    TLPIAB.Purchase getPurchase(string sku);
    /// <summary>
    /// Asks the store to buy the product; true when it is paid for.
    /// </summary>
    Future<bool> purchase(string sku);
  }

  public static class TLPIAB {
    /// <summary>
    /// Billing starts with the store's setup.
    /// </summary>
    public class InitData { }

    /// <summary>
    /// Billing does not start: nothing is owned and support never resolves.
    /// </summary>
    public sealed class DoNotInitializeInitData : InitData {
      public static readonly DoNotInitializeInitData instance = new DoNotInitializeInitData();
      DoNotInitializeInitData() { }
    }

    public class Purchase {
      internal readonly IRxRef<bool> owned = RxRef.a(false);
      readonly PrefVal<bool> everBeenPurchasedPref;
      readonly IRxRef<bool> everBeenPurchasedRx;

      /// <summary>
      /// Stays true once the product was bought, even after it was used up.
      /// </summary>
      public IRxVal<bool> everBeenPurchased => everBeenPurchasedRx;

      internal Purchase(string sku) {
        everBeenPurchasedPref = PrefVal.player.boolean($"TLPIAB_everBeenPurchased_{sku}", false);
        everBeenPurchasedRx = RxRef.a(everBeenPurchasedPref.value);
      }

      internal void bought() {
        owned.value = true;
        everBeenPurchasedRx.value = everBeenPurchasedPref.value = true;
      }
    }

    public static ITLPIAB create(LORVARELAnalytics analytics, InitData opts, ImmutableArray<string> skus) =>
      new Impl(opts, skus);

    class Impl : ITLPIAB {
      readonly Dictionary<string, Purchase> purchases = new Dictionary<string, Purchase>();
      public Future<Option<Unit>> billingSupported { get; }

      public Impl(InitData opts, ImmutableArray<string> skus) {
        if (opts is DoNotInitializeInitData) {
          billingSupported = Future<Option<Unit>>.unfulfilled;
          return;
        }
        billingSupported = Future<Option<Unit>>.async(out var promise);
        Billing.purchased += sku => getPurchase(sku).bought();
        Billing.setup(supported => {
          if (supported) foreach (var sku in Billing.queryOwned(skus)) getPurchase(sku).bought();
          promise.complete(supported ? F.unit.some() : Option<Unit>.None);
        });
      }

      public IRxVal<bool> purchaseState(string sku) => getPurchase(sku).owned;

      public Future<bool> purchase(string sku) => Future<bool>.async(promise => Billing.purchase(sku, paid => {
        if (paid) getPurchase(sku).bought();
        promise.complete(paid);
      }));

      public Purchase getPurchase(string sku) {
        if (!purchases.TryGetValue(sku, out var p)) purchases[sku] = p = new Purchase(sku);
        return p;
      }
    }
  }
}
