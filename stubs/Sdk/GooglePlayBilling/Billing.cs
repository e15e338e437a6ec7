// Stand-in for the store's in-app billing on the device (Google Play): billing sets up as
// supported, and the store answers unpaid: nothing is owned, and nothing is bought unless a test
// marks it bought itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GooglePlayBilling {
  public static class Billing {
    /// <summary>
    /// The products the user owns; only a test's own markBought adds one.
    /// </summary>
    static readonly HashSet<string> owned = new HashSet<string>();

    /// <summary>
    /// A product was bought; it gives the product id.
    /// </summary>
    public static event Action<string> purchased;

    /// <summary>
    /// Connects to the store; it answers whether billing works on the device.
    /// </summary>
    public static void setup(Action<bool> onSetupFinished) => onSetupFinished(true);

    /// <summary>
    /// Which of the products the user owns.
    /// </summary>
    public static string[] queryOwned(IEnumerable<string> skus) => skus.Where(owned.Contains).ToArray();

    /// <summary>
    /// The purchase flow: it answers whether the product is paid for, which only a test's markBought makes it.
    /// </summary>
    public static void purchase(string sku, Action<bool> onResult) => onResult(owned.Contains(sku));

    /// <summary>
    /// Test side only: the product counts as bought and paid.
    /// </summary>
    public static void markBought(string sku) {
      owned.Add(sku);
      purchased?.Invoke(sku);
    }
  }
}
