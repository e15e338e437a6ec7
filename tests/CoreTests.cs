using System;
using System.Collections.Immutable;
using com.beltelor.CalroRa.Functional;
using com.beltelor.LORVARELGame;
using GooglePlayBilling;
using Xunit;

namespace Game.Tests {
  public class CoreTests : EngineTest {
    [Fact]
    public void aProductStaysUnpaidOnTheStoreUntilTheTestsOwnCallBuysIt() {
      var sku = "all_content_" + Guid.NewGuid();
      var iab = TLPIAB.create(null, new TLPIAB.InitData(), ImmutableArray.Create(sku));
      Assert.True(iab.billingSupported.value.flatten().isSome);
      var state = iab.purchaseState(sku);
      Assert.False(state.value);
      Assert.False(iab.getPurchase(sku).everBeenPurchased.value);
      Billing.markBought(sku);
      Assert.True(state.value);
      Assert.True(iab.getPurchase(sku).everBeenPurchased.value);
    }

    [Fact]
    public void billingLeftUninitializedNeitherResolvesSupportNorHearsPurchases() {
      var sku = "no_ads_" + Guid.NewGuid();
      var iab = TLPIAB.create(null, TLPIAB.DoNotInitializeInitData.instance, ImmutableArray.Create(sku));
      Billing.markBought(sku);
      Assert.True(iab.billingSupported.value.isNone);
      Assert.False(iab.purchaseState(sku).value);
    }
  }
}
