using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using GooglePlayBilling;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;


namespace Game.Tests {
  public class GameCoreTests : EngineTest {
    class Recorded : LORVARELAnalytics {
      public readonly List<IAnalyticsEvent> events = new List<IAnalyticsEvent>();
      public LORVARELAnalyticsReport report(IAnalyticsEvent data) {
        events.Add(data);
        return new LORVARELAnalyticsReport(F.lazy(Future.successful(false)));
      }
    }

    readonly Recorded analytics = new Recorded();

    public GameCoreTests() => Application.platform = RuntimePlatform.Android;
    public override void Dispose() {
      Application.platform = RuntimePlatform.LinuxPlayer;
      base.Dispose();
    }


    [Fact]
    public void billingLeftUninitializedNeitherResolvesSupportNorHearsPurchases() {
      var sku = "no_ads_" + Guid.NewGuid();
      var iab = TLPIAB.create(analytics, TLPIAB.DoNotInitializeInitData.instance, ImmutableArray.Create(sku));
      Billing.markBought(sku);
      Assert.True(iab.billingSupported.value.isNone);
      Assert.False(iab.purchaseState(sku).value);
    }
  }
}
