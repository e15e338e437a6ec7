using System;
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
using UnityEngine.UI;
using Xunit;
using Game_ = com.beltelor.LORVARELGame.LORVARELGame;

namespace Game.Tests {
  public class GameCoreTests : EngineTest {
    readonly Reports analytics = new Reports();

    /// <summary>
    /// The console test expects an "Android" command group, so each test here starts on Android and
    /// Dispose puts LinuxPlayer back.
    /// </summary>
    public GameCoreTests() => Application.platform = RuntimePlatform.Android;
    public override void Dispose() {
      Application.platform = RuntimePlatform.LinuxPlayer;
      base.Dispose();
    }

    /// <summary>
    /// The config future is never fulfilled, and only the given SKU is passed; most tests use the
    /// default "all_content".
    /// </summary>
    Game_ game(string sku = "all_content") => new Game_(
      false, Future<LORVARELConfig>.unfulfilled, new TLPIAB.InitData(), analytics,
      LORVARELAnalyticsSettings.instance, ImmutableArray.Create(sku)
    );

    [Fact]
    public void everyConsoleEntryTheGameRegistersRuns() {
      Game_.gameStart(analytics);
      game();
      DConsole.instance.show();
      var groups = new[] {
        "ErrorsInYourFace", "LORVARELAnalytics", "LORVARELGame", "LORVARELGame - Errors",
        "LORVARELGame - Ads", "devForceInitAdNetworks", "Android", "ReadLogLevel"
      };
      var entries = DConsole.instance.commands.Where(c => groups.Contains(c.cmdGroup)).ToArray();
      // Both sides are sorted and distinct entries collapsed, so registration order and the number
      // of commands per group don't matter. Every listed group must register at least one entry.
      Assert.Equal(groups.OrderBy(g => g), entries.Select(c => c.cmdGroup).Distinct().OrderBy(g => g));
      foreach (var entry in entries) {
        // Only this entry is expected to throw; any other entry that throws fails the test.
        if (entry.name == "Throw Exception") Assert.Throws<Exception>(() => entry.invoke());
        else entry.invoke();
      }
      // These events and the crash report come only from running the entries above.
      Assert.Contains(analytics.events, e => e is AE_Referrer);
      Assert.Contains(analytics.events, e => e is AE_LORVARELAds_AdFetch);
      Assert.Contains(Java.FirebaseCrash.reported.OfType<Java.UnityError>(), e => e.backtrace.StartsWith("com.test.dconsole.TestReport("));
    }

    static void tapRegions(params int[] regions) {
      foreach (var r in regions) {
        // Column is r % 2 and row is r / 2 (integer). For example r = 3 gives x = 1.5 * width / 2
        // = 0.75 * width and y = (1.5 - 1) * height / 2 = 0.25 * height.
        Input.tap((r % 2 + 0.5f) * Screen.width / 2, (1.5f - r / 2) * Screen.height / 2);
        // One frame per tap so each one is seen as a separate touch.
        frames(1);
      }
    }

    [Fact]
    public void theDebugTapSequenceShowsTheConsoleAndAWrongTapStartsOver() {
      game();
      var shows = 0;
      DConsole.OnShow counted = _ => shows++;
      DConsole.instance.onShow += counted;
      // The handler is removed in finally because DConsole.instance is shared with the other
      // tests.
      try {
        // The opening sequence is 0,1,3,1,0,2,3,2,3. This batch goes wrong at its fourth tap (2
        // instead of 1).
        tapRegions(0, 1, 3, 2, 1, 0, 2, 3, 2, 3);
        Assert.Equal(0, shows);
        // Everything but the last tap of the sequence; the console must still be hidden.
        tapRegions(0, 1, 3, 1, 0, 2, 3, 2);
        Assert.Equal(0, shows);
        tapRegions(3);
        Assert.Equal(1, shows);
        Assert.Single(analytics.events.OfType<AE_DConsoleInvoked>());
      }
      finally { DConsole.instance.onShow -= counted; }
    }

    [Fact]
    public void aProductStaysUnpaidOnTheStoreUntilTheTestsOwnCallBuysIt() {
      // A fresh SKU per run keeps purchases marked by other tests from applying here.
      var sku = "all_content_" + Guid.NewGuid();
      var g = game(sku);
      Assert.True(g.canPurchaseNoAds);
      // The state is kept and read again after markBought, so it must update live rather than be a
      // snapshot.
      var state = g.iab.purchaseState(sku);
      Assert.False(state.value);
      Assert.False(g.iab.getPurchase(sku).everBeenPurchased.value);
      Billing.markBought(sku);
      Assert.True(state.value);
      Assert.True(g.iab.getPurchase(sku).everBeenPurchased.value);
    }

    [Fact]
    public void billingLeftUninitializedNeitherResolvesSupportNorHearsPurchases() {
      var sku = "no_ads_" + Guid.NewGuid();
      // With billing never initialized, neither the support check nor a later purchase may come
      // through.
      var iab = TLPIAB.create(analytics, TLPIAB.DoNotInitializeInitData.instance, ImmutableArray.Create(sku));
      Billing.markBought(sku);
      Assert.True(iab.billingSupported.value.isNone);
      Assert.False(iab.purchaseState(sku).value);
    }

    [Fact]
    public void disablingGameSoundFadesItOutAndBack() {
      var disabled = new Subject<bool>();
      Game_.disableGameSound(disabled, Log.defaultLogger);
      AudioListener.volume = 0.8f;
      disabled.push(true);
      frames(6);
      // After 6 frames the volume must be part way down, not already 0.
      Assert.InRange(AudioListener.volume, 0.01f, 0.79f);
      frames(10);
      Assert.Equal(0, AudioListener.volume);
      disabled.push(false);
      // After 16 more frames the volume must be back at the 0.8 it had before disabling.
      frames(16);
      Assert.Equal(0.8f, AudioListener.volume);
      // Restores full volume for later tests.
      AudioListener.volume = 1;
    }

    [Fact]
    public void disablingUIInputBlocksClicksUntilReleased() {
      var prefab = Engine.NewPrefab("LORVARELGame BlockUI");
      // Sorting order 1000 puts the block canvas above the button's canvas.
      prefab.AddComponent<Canvas>().sortingOrder = 1000;
      var cover = new GameObject("Cover").AddComponent<Image>();
      cover.transform.SetParent(prefab.transform, false);
      var rt = (RectTransform) cover.transform;
      // Anchors 0..1 with zero size delta stretch the cover over the whole screen.
      rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one; rt.sizeDelta = Vector2.zero;
      var spinner = new GameObject("Spinner");
      spinner.transform.SetParent(prefab.transform, false);
      set(prefab.AddComponent<LORVARELGameBlockUI>(), "spinner", spinner);
      var blockUI = prefab.GetComponent<LORVARELGameBlockUI>();
      Resources.register("LORVARELGame BlockUI", () => blockUI);

      var button = new GameObject("Play", typeof(Canvas)).AddComponent<UIClickForwarder>();
      var clicks = 0;
      button.onClick.subscribe(_ => clicks++);

      var disabled = new Subject<Option<BlockUI>>();
      Game_.disableUIInput(disabled, Log.defaultLogger);
      click(button.gameObject);
      disabled.push(new BlockUI(true).some());
      click(button.gameObject);
      // The click before blocking counts; the one while blocked must not.
      Assert.Equal(1, clicks);
      Assert.True(GameObject.Find("Spinner").activeInHierarchy);
      disabled.push(Option<BlockUI>.None);
      click(button.gameObject);
      Assert.Equal(2, clicks);
    }
  }
}
