/*
 * Game-type configuration for a variant with a coin currency. It references the currency module,
 * keeps local fallback values for car-winning odds, and adds every coin pack to the purchase list.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.unity_serialization;
using com.beltelor.CalroRa.Components.Interfaces;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.GameType {
  public class DataForGameTypeFKR : DataForGameType {
    const string warningForConfigValueOverride = "This value will only be used if the game won't be able to download configs from the server. If you set this, make sure the same settings are set in the server configuration";

    [SerializeField, NotNull, FormerlySerializedAs("currencyModule")]
    private CurrencyModule _currencyModule;
    public CurrencyModule currencyModule => _currencyModule;

    [SerializeField, AdvancedInspector.Help(AdvancedInspector.HelpType.Warning, warningForConfigValueOverride)]
    UnityOptionFloat _baseCarWinningChanceOpt;
    public UnityOptionFloat baseCarWinningChanceOpt => _baseCarWinningChanceOpt;

    [SerializeField, AdvancedInspector.Help(AdvancedInspector.HelpType.Warning, warningForConfigValueOverride)]
    UnityOptionUIntArray _guaranteedCarWinningAfterOpt;
    public UnityOptionUIntArray guaranteedCarWinningAfterOpt => _guaranteedCarWinningAfterOpt;

    /// <summary>
    /// Coin packs are appended in list order and numbered from 1. With three packs the names end in
    /// "buyCoin1", "buyCoin2" and "buyCoin3", each prefixed "DataForGameTypeAdvanced.". Each pass
    /// wraps the previous sequence in another Concat, so nothing is enumerated until the caller
    /// walks the result.
    /// </summary>
    public override IEnumerable<UnvalidatedIAP> allIAPs() {
      var super = base.allIAPs();
      for (int i = 0; i < currencyModule.buyCoins.Count; i++) {
        var buyCoin = currencyModule.buyCoins[i];
        super = super.Concat(new UnvalidatedIAP($"{nameof(DataForGameTypeAdvanced)}.buyCoin{i+1}", buyCoin));
      }
      return super;
    }
  }
}
