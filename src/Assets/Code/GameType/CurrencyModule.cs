/*
 * Asset that groups the currency screens, lottery button, coin view and daily rewards, and exposes
 * the inspector's coin packs as an immutable list.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.Currency;
using Assets.Code.Daily;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Lottery;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.CalroRa.Functional;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.GameType {
  [AdvancedInspector.AdvancedInspector]
  [CreateAssetMenu(menuName = "Build/Currency module")]
  public class CurrencyModule : ScriptableObject {
    [SerializeField]
    [FormerlySerializedAs("buyCoins")]
    List<IAPWithAmountAndExtraAmount> _buyCoins;

    public LotteryScreen lotteryScreen;
    public BuyBoxButton lotteryButton;
    public BuyCoinsScreen buyCoinsScreen;
    public BuyBoxScreen buyBoxScreen;
    [FormerlySerializedAs("currencyManager")]
    public GameCoinsView gameCoinsView;
    public DailyRewards dailyRewards;

    /// <summary>
    /// This is built lazily on the first read of buyCoins because Unity runs the constructor before
    /// it deserializes _buyCoins. The list is copied only once, so later changes to _buyCoins are
    /// not seen.
    /// </summary>
    readonly LazyVal<ImmutableList<IAPWithAmountAndExtraAmount>> _buyCoinsL;

    public ImmutableList<IAPWithAmountAndExtraAmount> buyCoins => _buyCoinsL.get;

    CurrencyModule() {
      _buyCoinsL = F.lazy(() => ImmutableList.CreateRange(_buyCoins));
    }
  }
}
