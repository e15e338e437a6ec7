/*
 * Game-type configuration that adds a fuel-refill purchase, appended after the base purchases
 * under the name "DataForGameTypeAdvanced.refillFuel".
 */
using System.Collections.Generic;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.CalroRa.Extensions;

namespace Assets.Code.GameType {
  public class DataForGameTypeAdvanced : DataForGameType {
    public IAP refillFuel;

    public override IEnumerable<UnvalidatedIAP> allIAPs() {
      var refillFuel = new UnvalidatedIAP($"{nameof(DataForGameTypeAdvanced)}.{nameof(this.refillFuel)}", this.refillFuel);
      return base.allIAPs().Concat(refillFuel);
    }
  }
}
