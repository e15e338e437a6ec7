using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using Assets.Code;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Init;
using Assets.Code.Init.LocalNotification;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.MoreGames;
using Assets.Code.Screens.Unlock;
using Assets.Code.UI;
using Code.Screens.Forwarded;
using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
  public class ScreensTests : EngineTest {
    readonly Reports analytics = new Reports();
    readonly Subject<ScreenEvent> events = new Subject<ScreenEvent>();
    readonly List<ScreenEvent> seen = new List<ScreenEvent>();
    /// <summary>
    /// Each test gets its own temporary directory. The server built from it serves logo.png, which
    /// is the logo URL that game() gives every entry.
    /// </summary>
    readonly string logos = Directory.CreateTempSubdirectory().FullName;
    readonly StandInServer server;

    public ScreensTests() {
      // Every screen event is recorded in order, so tests can check exactly which events were sent
      // and how many.
      events.subscribe(seen.Add);
      // URLs opened by earlier tests would otherwise show up in this test's asserts.
      Application.openedUrls.Clear();
      // A PNG header.
      var png = new byte[24];
      new byte[] { 0x89, (byte) 'P', (byte) 'N', (byte) 'G' }.CopyTo(png, 0);
      png[19] = 64; png[23] = 32;
      File.WriteAllBytes(Path.Combine(logos, "logo.png"), png);
      server = new StandInServer(logos);
    }

    /// <summary>
    /// The server is shut down before the base teardown runs.
    /// </summary>
    public override void Dispose() {
      server.Dispose();
      base.Dispose();
    }

    static GameObject ui(string name, Transform parent = null) {
      var go = new GameObject(name, typeof(RectTransform));
      // Passing false keeps the local position and scale. A null parent leaves the object at the
      // root.
      go.transform.SetParent(parent, false);
      return go;
    }

    static T ui<T>(string name, Transform parent, params (string, object)[] fields) where T : Component =>
      add<T>(ui(name, parent), fields);

    /// <summary>
    /// Its parts made under its own object, so copies get their own.
    /// </summary>
    static T owner<T>(string name, Transform parent, Func<Transform, (string, object)[]> fields) where T : Component {
      var go = ui(name, parent);
      // The parts are made as children of the new object, so copying it copies its parts too.
      return add<T>(go, fields(go.transform));
    }

    static void click(Component c) => click(c.gameObject);

    /// <summary>
    /// The key is held for one frame and released for the next. A second press then counts as a new
    /// press, not a held key.
    /// </summary>
    static void press(KeyCode key) {
      Input.held.Add(key);
      frames(1);
      Input.held.Remove(key);
      frames(1);
    }

    /// <summary>
    /// Advances in 0.05 s steps. The test fails if the condition never becomes true.
    /// </summary>
    static void runUntil(Func<bool> done) => Assert.True(waitUntil(done, dt: 0.05f));

    /// <summary>
    /// A new game is one that is not on its first cross-promo load. The sidebar leaves new games
    /// out, while the more-games screen shows them with a badge.
    /// </summary>
    XPromoGridButtonStatefulSettings game(string name, bool isNew) =>
      new XPromoGridButtonStatefulSettings(
        new XPromoGridButtonSettings($"com.example.{name}", $"https://store.example/{name}", $"{server.url}logo.png", name),
        firstXPromoLoad: !isNew
      );

    /// <summary>
    /// Completes at once with Success and exactly the given games, in order.
    /// </summary>
    IDelayedInitSubsystem<TLPXPromoStatefulConfig> xPromo(params XPromoGridButtonStatefulSettings[] games) =>
      new DelayedInitSubsystem<TLPXPromoStatefulConfig>("xpromo", analytics, done => done(
        AE_Subsystem.Kind.Success, new TLPXPromoStatefulConfig(games.ToImmutableArray(), new XPromoSharedSettings("More games"))
      ));

    static GamePlaceBinding place(string name, Transform parent) =>
      owner<GamePlaceBinding>(name, parent, t => new (string, object)[] {
        ("button", ui<UIClickForwarder>("button", t)), ("logo", ui<Image>("logo", t)), ("newBadge", ui("new", t))
      });

    static SocialBinding socialPrefab() {
      var prefab = Engine.NewPrefab("social");
      return add<SocialBinding>(prefab,
        ("toggle", ui<UIClickForwarder>("toggle", prefab.transform)), ("panel", ui("panel", prefab.transform)),
        ("links", new[] { new SocialBinding.Link { button = ui<UIClickForwarder>("link", prefab.transform), url = "https://social.example/kids" } })
      );
    }

    StartScreen.Init startScreen(IDelayedInitSubsystem<TLPXPromoStatefulConfig> xPromoConfig, int placeCount, Option<LogoUIBinding> logo = default) {
      var root = ui("start");
      var placesParent = ui("places", root.transform);
      var banner = ui<Image>("banner", root.transform);
      // The banner's alpha is 0.8, so the fade-in can be checked against it.
      banner.color = new Color(1, 1, 1, 0.8f);
      var backing = add<StartScreen>(root,
        ("_start", ui<UIClickForwarder>("play", root.transform)), ("_startImage", ui<Image>("playImage", root.transform)),
        ("lorvarelXPromo", ui<UIClickForwarder>("xpromo", root.transform)), ("_settings", ui("settings").transform),
        ("promoGamePlacesParent", placesParent.transform), ("_socialPrefab", socialPrefab()),
        ("promoGamePlaces", Enumerable.Range(0, placeCount).Select(i => place($"place{i}", placesParent.transform)).ToList()),
        ("_xpromoBackgroundBanner", banner)
      );
      // Places start hidden. Tests wait for the screen to show them once they are filled.
      foreach (var p in places(backing)) p.gameObject.SetActive(false);
      return new StartScreen.Init(
        backing, xPromoConfig, logo, Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero),
        Future.successful(new Texture2D(8, 8)), analytics, events
      );
    }

    /// <summary>
    /// The place list is a private field, so it is read by name.
    /// </summary>
    static List<GamePlaceBinding> places(object backing) => (List<GamePlaceBinding>) get(backing, "promoGamePlaces");
    static List<GamePlaceBinding> places(StartScreen.Init s) => places(get(s, "backing"));

    DialogFactory dialogs() {
      var prefab = Engine.NewPrefab("dialog");
      DialogButtonBinding button(string name) => owner<DialogButtonBinding>(name, prefab.transform,
        t => new (string, object)[] { ("label", ui<Text>("label", t)), ("background", ui<Image>("bg", t)) });
      add<DialogBinding>(prefab,
        ("text", ui<Text>("text", prefab.transform)), ("input", ui<InputField>("input", prefab.transform)),
        ("buttons", new[] { button("first"), button("second") })
      );
      return new DialogFactory(ui("foreground").transform, prefab.GetComponent<DialogBinding>());
    }

    static DialogBinding[] openDialogs() =>
      UnityEngine.Object.FindObjectsOfType<DialogBinding>().Where(d => d.gameObject.activeInHierarchy).ToArray();

    AboutScreen.Init aboutScreen(uint age, out DataCollectionToggle toggle) {
      var root = ui("about");
      toggle = owner<DataCollectionToggle>("dataCollection", root.transform,
        t => new (string, object)[] { ("toggle", ui<UIClickForwarder>("toggle", t)), ("checkmark", ui("check", t)) });
      var backing = add<AboutScreen>(root,
        ("close", ui<UIClickForwarder>("close", root.transform)), ("termsOfService", ui<UIClickForwarder>("terms", root.transform)),
        ("privacyPolicy", ui<UIClickForwarder>("privacy", root.transform)), ("dataCollection", toggle)
      );
      return new AboutScreen.Init(backing, events, new Age(age), dialogs());
    }

    /// <summary>
    /// The check is read on every back press, so a test can switch it between presses.
    /// </summary>
    ScreenController controller(Fn<bool> ignore, params IScreen[] screens) =>
      new ScreenController(screens, GameFlavor.Fkrs, () => ignore(), events);

    [Fact]
    public void startScreenPlaysShowsLogoOpensMoreGamesAndFadesInTheSidebar() {
      var logoPrefab = Engine.NewPrefab("logo");
      var logo = add<LogoUIBinding>(logoPrefab, ("greedyGameLogo", ui<Image>("img", logoPrefab.transform)), ("playButtonOffset", new Vector3(0, -100, 0)));
      var start = startScreen(xPromo(game("a", isNew: false)), 1, logo.some());
      start.setTLPXPromoVisible(true);
      controller(() => false, start).show(start);
      var plays = 0;
      start.start.onClick.subscribe(_ => plays++);
      click(start.start);
      Assert.Equal(1, plays);
      // The width of 8 comes from the 8x8 texture passed to the Init, not from the 4x4 sprite.
      Assert.Equal(8, start.gameObject.GetComponentInChildren<LogoUIBinding>().greedyGameLogo.sprite.texture.width);

      click(start.gameObject.GetComponentsInChildren<UIClickForwarder>().First(f => f.name == "xpromo"));
      Assert.IsType<ScreenEventMoreGamesClicked>(Assert.Single(seen));

      // The sidebar waits for a logo and 1.5 s from the first showing, then fades the banner in.
      frames(2);
      var banner = (Image) get(get(start, "backing"), "_xpromoBackgroundBanner");
      Assert.True(banner.gameObject.activeSelf);
      var place = places(start)[0];
      // Polls until the first place is shown, which happens only after the delay.
      runUntil(() => place.gameObject.activeSelf);
      Assert.True(Time.time >= 2f);
      // After the fade, the banner returns to the 0.8 alpha it was given, checked to 3 decimals.
      Assert.Equal(0.8f, banner.color.a, 3);
      // The logo's playButtonOffset is applied to the play button image.
      Assert.Equal(new Vector3(0, -100, 0), start.startImage.transform.localPosition);
    }

    [Fact]
    public void theSidebarDropsNewGamesAndKeepsOnePerPlace() {
      // Of the four games, a is new and is dropped. That leaves b, c and d for two places, so b
      // and c fill them and d gets none.
      var start = startScreen(xPromo(game("a", isNew: true), game("b", false), game("c", false), game("d", false)), 2);
      start.setTLPXPromoVisible(true);
      controller(() => false, start).show(start);
      runUntil(() => places(start).All(p => p.gameObject.activeSelf));
      foreach (var p in places(start)) click((UIClickForwarder) get(p, "button"));
      // The URLs appear in place order because they are opened in click order.
      Assert.Equal(new[] { "https://store.example/b", "https://store.example/c" }, Application.openedUrls);
    }

    [Fact]
    public void backIsIgnoredWhileTheCheckSaysSoAndOnTheStartScreenWhereItClosesTheSocialPanel() {
      var ignore = false;
      var about = aboutScreen(20, out _);
      var start = startScreen(xPromo(), 0);
      var screens = controller(() => ignore, start, about);
      screens.show(about);
      // On the about screen, Escape sends exactly one back event.
      press(KeyCode.Escape);
      Assert.IsType<ScreenEventBackClicked>(Assert.Single(seen));
      ignore = true;
      // While the check is true, Escape sends nothing, so seen still holds the one earlier event.
      press(KeyCode.Escape);
      Assert.Single(seen);

      ignore = false;
      screens.show(start);
      // The start screen turns the back button off.
      Assert.False(screens.backButtonEnabled.value);
      var social = start.gameObject.GetComponentInChildren<SocialBinding>();
      click((UIClickForwarder) get(social, "toggle"));
      Assert.True(((GameObject) get(social, "panel")).activeSelf);
      // On the start screen, Escape closes an open social panel instead of sending a back event.
      press(KeyCode.Escape);
      Assert.False(((GameObject) get(social, "panel")).activeSelf);
      // With the panel closed, Escape on the start screen still sends nothing.
      press(KeyCode.Escape);
      Assert.Single(seen);
    }

    [Fact]
    public void worldSelectHasAButtonPerWorldNumberedFromOneAndAClickGivesItsWorld() {
      var root = ui("worlds");
      var template = owner<WorldButton>("world", root.transform,
        t => new (string, object)[] { ("label", ui<Text>("label", t)), ("locked", ui("lock", t)) });
      var viewport = ui("viewport", root.transform);
      var content = ui("content", viewport.transform);
      ((RectTransform) content.transform).sizeDelta = new Vector2(400, 100);
      var backing = add<WorldSelectScreen>(root,
        ("grid", ui("grid", root.transform)), ("button", template),
        ("buyAll", ui<UIClickForwarder>("buyAll", root.transform)),
        ("controllerScrolling", ui<ControllerScrollingGameObject>("scrolling", root.transform)),
        ("customScrollRect", ui<CustomScrollRect>("scroll", root.transform, ("content", content.transform), ("viewport", viewport.transform)))
      );
      // The worlds take indexes 0 to 2, with open flags true, false, true. The labels expected
      // below are index + 1. The lock shows where a world is not open.
      var worlds = new[] { true, false, true }.Select((open, i) => new WorldModel(i, RxRef.a(open))).ToImmutableArray();
      // A cursor at Screen.width - 1 is at the right edge. The content is 400 wide, so there is
      // room to scroll right.
      var mouse = RxRef.a(new ScreenPosition(new Vector2(Screen.width - 1, 300)));
      var screen = new WorldSelectScreen.Init(backing, worlds, null, mouse);
      controller(() => false, screen).show(screen);

      // The template stays hidden. Each world gets its own copy.
      Assert.False(template.gameObject.activeSelf);
      var buttons = backing.GetComponentsInChildren<WorldButton>();
      Assert.Equal(new[] { "1", "2", "3" }, buttons.Select(b => ((Text) get(b, "label")).text));
      Assert.Equal(new[] { false, true, false }, buttons.Select(b => ((GameObject) get(b, "locked")).activeSelf));
      var clicked = new List<WorldModel>();
      screen.worldClick.subscribe(clicked.Add);
      click(buttons[1]);
      Assert.Same(worlds[1], Assert.Single(clicked));

      // The cursor at the right edge scrolls.
      frames(30);
      // After 30 frames with the cursor at the edge, the view has moved past 0.2 of its scroll
      // range.
      Assert.True(backing.GetComponentInChildren<CustomScrollRect>().horizontalNormalizedPosition > 0.2f);
    }

    [Fact]
    public void aboutOpensItsLinksGoesBackAndTogglesDataCollectionWithANote() {
      var about = aboutScreen(13, out var toggle);
      controller(() => false, about).show(about);
      foreach (var name in new[] { "privacy", "terms", "close" })
        click(about.gameObject.GetComponentsInChildren<UIClickForwarder>().First(f => f.name == name));
      // The links open in click order. Close sends a back event and opens no URL.
      Assert.Equal(new[] { Code.Init.ConsentGate.PRIVACY_POLICY_LINK, Code.Init.ConsentGate.TERMS_OF_USE_LINK }, Application.openedUrls);
      Assert.IsType<ScreenEventBackClicked>(Assert.Single(seen));

      Assert.True(toggle.gameObject.activeSelf);
      click((UIClickForwarder) get(toggle, "toggle"));
      // The click turns data collection off, and the checkmark hides to match.
      Assert.False(Settings.userAllowsDataCollection.value);
      Assert.False(((GameObject) get(toggle, "checkmark")).activeSelf);
      // Turning it off opens exactly one note. Its first button closes it.
      var note = Assert.Single(openDialogs());
      click(note.buttons[0]);
      Assert.Empty(openDialogs());
    }

    [Fact]
    public void theDataCollectionToggleIsHiddenBelowTheAge() {
      // Age 12 hides the toggle and 13 shows it, so 13 is the lowest age that sees it.
      aboutScreen(12, out var young);
      aboutScreen(13, out var old);
      Assert.False(young.gameObject.activeSelf);
      Assert.True(old.gameObject.activeSelf);
    }

    [Fact]
    public void noAdsScreenOffersTheUnlock() {
      var root = ui("noAds");
      var backing = add<NoAdsScreen>(root,
        ("buy", ui<UIClickForwarder>("buy", root.transform)), ("close", ui<UIClickForwarder>("close", root.transform)));
      var screen = new NoAdsScreen.Init(backing);
      controller(() => false, screen).show(screen);
      var clicks = new List<string>();
      screen.buyClicked.subscribe(_ => clicks.Add("buy"));
      screen.closeClicked.subscribe(_ => clicks.Add("close"));
      click((UIClickForwarder) get(backing, "buy"));
      click((UIClickForwarder) get(backing, "close"));
      Assert.Equal(new[] { "buy", "close" }, clicks);
    }

    [Fact]
    public void carUnlocksKeepOneReminderInStepWithTheCooldown() {
      // These lists hold every reminder scheduled or cancelled so far, so they are cleared before
      // use.
      Java.LocalNotifications.scheduled.Clear();
      Java.LocalNotifications.cancelled.Clear();
      // The price is 100 while the cooldown runs and 10 once the cooldown is skipped, as asserted
      // below.
      var cfg = new NewCarUnlockingModelCfg(TimeSpan.FromHours(1), 10, 100);
      var cars = new CarUnlocksController(cfg, () => true, new LocalNotifications(), analytics);
      // A single reminder is kept under the CAR_UNLOCK id. It is set for carAvailableAt, in Unix
      // milliseconds.
      var reminder = Java.LocalNotifications.scheduled[(int) LocalNotificationId.CAR_UNLOCK];
      Assert.Equal(new DateTimeOffset(cars.carAvailableAt.value).ToUnixTimeMilliseconds(), reminder.atMillis);
      Assert.Equal(100, cars.currentPrice);

      DConsole.instance.show();
      DConsole.instance.commands.First(c => c.ToString() == "CarSelectScreen/skipCarCooldownTime").invoke();
      // Skipping the cooldown also removes its reminder.
      Assert.Empty(Java.LocalNotifications.scheduled);
      Assert.Equal(10, cars.currentPrice);

      // An unlock starts a new cooldown, so one reminder is scheduled again.
      cars.carUnlocked();
      Assert.Equal(1, cars.unlockedCarTimes.value);
      Assert.Single(Java.LocalNotifications.scheduled);
      // With notifications off, resetting the timer schedules nothing. The setting is restored so
      // later tests start with it on.
      Settings.localNotificationsEnabled.value = false;
      cars.resetTimer();
      Assert.Empty(Java.LocalNotifications.scheduled);
      Settings.localNotificationsEnabled.value = true;
      cars.Dispose();

      var root = ui("cars");
      var pony = add<CarSelectScreenPony>(root, ("controllerScrolling", ui<ControllerScrollingGameObject>("s", root.transform)),
        ("customScrollRect", ui<CustomScrollRect>("r", root.transform, ("content", ui("c").transform), ("viewport", ui("v").transform))));
      // The screen is built on the object the pony sits on, which the next line checks.
      var screen = pony.createScreen(new WorldModel(0, RxRef.a(true)), null, null, analytics, cars.some(), null, RxRef.a(default(ScreenPosition)));
      Assert.Same(root, screen.gameObject);
    }

    [Fact]
    public void moreGamesOpenFromTheModuleAndAPlaceOpensItsStorePageAndIsReported() {
      var more = Engine.NewPrefab("more");
      var grid = ui("grid", more.transform);
      var template = place("place", more.transform);
      add<LORVARELMoreGamesScreen>(more, ("back", ui<UIClickForwarder>("back", more.transform)), ("grid", grid.transform),
        ("placeTemplate", template), ("controllerScrolling", ui<ControllerScrollingGameObject>("s", more.transform)),
        ("customScrollRect", ui<CustomScrollRect>("r", more.transform, ("content", ui("c").transform), ("viewport", ui("v").transform))));
      var finished = Engine.NewPrefab("finished");
      add<FinishedAllLevelsScreen>(finished, ("_continue", ui<UIClickForwarder>("continue", finished.transform)));
      var module = ScriptableObject.CreateInstance<TryMoreGamesLORVARELModule>();
      set(module, "moreGamesScreen", more.GetComponent<LORVARELMoreGamesScreen>());
      set(module, "finishedAllLevelsScreen", finished.GetComponent<FinishedAllLevelsScreen>());

      var init = new TryMoreGamesLORVARELModule.Init(module, analytics, xPromo(game("a", true)), events, null,
        RxRef.a(default(ScreenPosition)), Option<Assets.Code.Sounds.SoundInfo>.None);
      var screen = init.moreGamesScreen;
      controller(() => false, init.screens.ToArray()).show(screen);
      var gamePlace = Assert.Single(screen.places);
      // On this screen a new game is shown, with its badge, rather than dropped.
      Assert.True(((GameObject) get(gamePlace.backing, "newBadge")).activeSelf);
      click((UIClickForwarder) get(gamePlace.backing, "button"));
      Assert.Equal("https://store.example/a", Assert.Single(Application.openedUrls));
      // One click is reported twice: as an opened link and as a cross-promo game.
      Assert.Equal("https://store.example/a", Assert.Single(analytics.events.OfType<AE_LinkClicked>()).url);
      Assert.Equal("com.example.a", Assert.Single(analytics.events.OfType<AE_XPromo_Game>()).gamePackageName);
      click(screen.gameObject.GetComponentsInChildren<UIClickForwarder>().First(f => f.name == "back"));
      Assert.IsType<ScreenEventBackClicked>(Assert.Single(seen));
    }

    [Fact]
    public void mascotTriggerAndScreenNamesMapBothWays() {
      // Each trigger name must parse back to its own value. An unknown name gives None.
      foreach (MascotTriggers t in Enum.GetValues(typeof(MascotTriggers)))
        Assert.Equal(t.some(), MascotTriggers2.getEnumFromString(t.ToString()));
      Assert.True(MascotTriggers2.getEnumFromString("Eyes").isNone);
      Assert.Equal(ScreensEnum.CarSelect.some(), "Car Select Forwarder".parseScreensEnum());
      // The error text is compared word for word, so any change to the message breaks this assert.
      Assert.Equal("Unkown screen name 'start'", "start".parseScreensEnumE().leftValue.get);
    }
  }
}
