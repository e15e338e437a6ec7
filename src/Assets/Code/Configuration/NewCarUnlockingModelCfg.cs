using System;
using com.beltelor.CalroRa.Data;
using UnityEngine;

namespace Assets.Code.Configuration {
  /// <summary>
  /// How a new car becomes available: one after each cooldown, or at once for coins; the coin
  /// price falls with the time left, from maxPrice at a full cooldown to minPrice at its end.
  /// </summary>
  public class NewCarUnlockingModelCfg {
    public readonly TimeSpan carUnlockCooldown;
    public readonly int minPrice, maxPrice;

    public NewCarUnlockingModelCfg(TimeSpan carUnlockCooldown, int minPrice, int maxPrice) {
      this.carUnlockCooldown = carUnlockCooldown;
      this.minPrice = minPrice;
      this.maxPrice = maxPrice;
    }

    public int carUnlockPrice(Duration remaining) {
      var part = Mathf.Clamp01((float) (remaining.millis / carUnlockCooldown.TotalMilliseconds));
      return Mathf.CeilToInt(minPrice + (maxPrice - minPrice) * part);
    }
  }
}
