/*
 * Drives the start screen: a play button and an optional logo that bounce in on first activation,
 * a corner cross-promotion button, and a sidebar grid of promoted games. The sidebar fades in once
 * game data and at least one logo texture have loaded. The serialized behaviour only holds scene
 * references, while the nested Init owns the runtime state and gets the config subsystem, logo
 * prefab, analytics and event stream once at construction. Two reactive flags, button visibility
 * and sidebar readiness, must both be true for the banner and grid to show. Each activation starts
 * a fresh sidebar coroutine, which disable stops before hiding the game tiles.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Init;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.MoreGames;
using Assets.Code.UI;
using DG.Tweening;
using JetBrains.Annotations;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Data.typeclasses;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Coroutine = com.beltelor.CalroRa.Concurrent.Coroutine;

namespace Assets.Code.Screens {
  public class StartScreen : ScreenBehaviour {
    [SerializeField, NotNull, FormerlySerializedAs("start")] UIClickForwarder _start;
    [SerializeField, NotNull, FormerlySerializedAs("startImage")] Image _startImage;
    [SerializeField, NotNull] UIClickForwarder lorvarelXPromo;
    [SerializeField, NotNull] RectTransform _settings;
    [SerializeField, NotNull] RectTransform promoGamePlacesParent;
    [SerializeField, NotNull] SocialBinding _socialPrefab;
    // @formatter:off
    [SerializeField, NotNull] List<GamePlaceBinding> promoGamePlaces;
    [SerializeField, NotNull] Image _xpromoBackgroundBanner;
    // @formatter:on

    StartScreen() {}

    /// <summary>
    /// Opens the link first and then reports it as a link-click analytics event carrying the same
    /// url.
    /// </summary>
    public static void openUrl(string url, LORVARELAnalytics analytics) {
      Application.OpenURL(url);
      analytics.report(new AE_LinkClicked(url));
    }
    //Initialization/deinitializetion of Starting screen
    public class Init : DefaultScreen, IStartScreen {
      readonly StartScreen backing;
      readonly IDelayedInitSubsystem<TLPXPromoStatefulConfig> lorvarelXPromoConfig;
      readonly SocialBinding.Init social;

      /// <summary>
      /// Banner alpha as set in the scene, read before the sidebar coroutine sets it to 0, so every
      /// fade-in returns to this value.
      /// </summary>
      readonly float originalXpromoBackFade;
      /// <summary>
      /// Holds a value only when a logo prefab was given; otherwise runAnimations animates just the
      /// play button.
      /// </summary>
      readonly Option<LogoUIBinding> logoUIOpt;

      /// <summary>
      /// Starts hidden and is changed only through setTLPXPromoVisible.
      /// </summary>
      readonly IRxRef<bool> activeXPromoButton = RxRef.a(false);
      /// <summary>
      /// Set true by the sidebar coroutine only after it finds logos to show, and reset to false at
      /// the start of every run.
      /// </summary>
      readonly IRxRef<bool> activeXPromoSidebar = RxRef.a(false);

      // Url + Button + Game Images when loaded
      readonly Future<ImmutableList<GamePlaceBinding.Init>> xPromoGames;

      /// <summary>
      /// Replaced on every activation and stopped in disable.
      /// </summary>
      Coroutine xPromoAnimCoroutine;

      public override bool backButtonEnabled(GameFlavor flavor) => false;

      public override GameObject gameObject => backing.gameObject;
      public UIClickForwarder start => backing._start;
      public Image startImage => backing._startImage;
      public RectTransform settings => backing._settings;

      public Init(
        StartScreen backing,
        IDelayedInitSubsystem<TLPXPromoStatefulConfig> lorvarelXPromoConfig,
        Option<LogoUIBinding> logoUiPrefab,
        Sprite playIcon,
        Future<Texture2D> mainLogoTextureReplacement,
        LORVARELAnalytics analytics,
        IObserver<ScreenEvent> eventStream
      ) : base(ScreensEnum.Start) {
        this.backing = backing;
        this.lorvarelXPromoConfig = lorvarelXPromoConfig;
        originalXpromoBackFade = backing._xpromoBackgroundBanner.color.a;

        activeXPromoButton.subscribe(enabled => {
          backing.lorvarelXPromo.gameObject.SetActive(enabled);
        });

        // Banner and grid are shown only when the paired flag values are both true.
        activeXPromoButton
          .zip(activeXPromoSidebar)
          .subscribe(t => {
            var adActive = t._1 && t._2;
            backing._xpromoBackgroundBanner.gameObject.SetActive(adActive);
            backing.promoGamePlacesParent.gameObject.SetActive(adActive);
          });

        // Once the config is ready, games marked new are dropped and the rest fill the scene's
        // slots in order, with extras discarded: 7 games and 5 slots give 5 bindings.
        xPromoGames = lorvarelXPromoConfig.future.map(xPromoConfig => {
          var xPromoGameData = xPromoConfig.demandXPromoGridButtonGameList().value.filter(game => !game.isNew.value);
          return xPromoGameData
            .Take(backing.promoGamePlaces.Count)
            .Select((buttonSettings, i) => new GamePlaceBinding.Init(backing.promoGamePlaces[i], buttonSettings))
            .ToImmutableList();
        });

        startImage.sprite = playIcon;
        // An Option holds at most one value, so this body runs once with a prefab and not at all
        // without one.
        foreach (var logoPrefab in logoUiPrefab) {
          var logoUI = UnityEngine.Object.Instantiate(logoPrefab);
          // The texture is swapped in whenever the replacement future completes, which may be well
          // after construction.
          mainLogoTextureReplacement.onComplete(texture => logoUI.greedyGameLogo.replaceSpriteTexture(texture));
          logoUI.transform.SetParent(backing.transform, false);
          // The play button takes the prefab's offset only when a logo is used; otherwise it keeps
          // its scene position.
          startImage.transform.localPosition = logoPrefab.playButtonOffset;
          this.logoUIOpt = logoUI.some();
        }

        social = new SocialBinding.Init(backing._socialPrefab, backing.transform, analytics);

        // button in the corner got clicked
        backing.lorvarelXPromo.onClick.subscribe(_ =>
          eventStream.push(new ScreenEventMoreGamesClicked(this, Option<ScreenEventMoreGamesClicked.XPromoGameData>.None)));
      }

      /// <summary>
      /// The config subsystem is asked to initialise on every activation. The bounce-in runs only
      /// the first time, and the sidebar waits 1500 ms on first activation and 0 ms afterwards.
      /// </summary>
      public override void onBecomeActive() {
        base.onBecomeActive();
        lorvarelXPromoConfig.tryInit();

        if (firstEnable) runAnimations();

        xPromoAnimCoroutine = new UnityCoroutine(
          backing,
          runXPromoAnimation((firstEnable ? 1500 : 0).millis())
        );

        // Cleared only after both checks above, so both still see the first activation.
        firstEnable = false;
      }

      /// <summary>
      /// Stops the sidebar coroutine and hides every game slot, so the next activation plays their
      /// pop-in again.
      /// </summary>
      public override void disable() {
        xPromoAnimCoroutine.stop();

        foreach (var gamePlaceBinding in backing.promoGamePlaces) gamePlaceBinding.gameObject.SetActive(false);

        base.disable();
      }

      /// <summary>
      /// Also gates the sidebar, through the combined flag and the activeSelf check in
      /// runXPromoAnimation.
      /// </summary>
      public void setTLPXPromoVisible(bool visible) {
        activeXPromoButton.value = visible;
      }

      void runAnimations() {
        foreach (var logoUI in this.logoUIOpt) {
          runAnimation(logoUI.transform, 0.2f);
        }

        runAnimation(startImage.transform, 0.5f);
      }

      bool firstEnable = true;

      /// <summary>
      /// Bails out quietly with the sidebar hidden when the corner button is inactive or no game
      /// passed the filter.
      /// </summary>
      IEnumerator runXPromoAnimation(Duration delay) {
        // Hidden first so a re-activation always starts from the hidden state.
        activeXPromoSidebar.value = false;

        var calledAt = Time.time;
        yield return WaitForFuture.coroutineWait(xPromoGames);
        var xPromoGameList = xPromoGames.value.get;

        var gameLogoList = xPromoGameList.Select(gamePlace => gamePlace.gameLogo).ToImmutableList();
        // don't need to show banner at all if we have no games to display
        var haveGameLogos = backing.lorvarelXPromo.gameObject.activeSelf && gameLogoList.nonEmpty();
        if (!haveGameLogos) yield break;

        // start out being transparent
        backing._xpromoBackgroundBanner.color = backing._xpromoBackgroundBanner.color.withAlpha(0);

        // enable underlying gameobject
        activeXPromoSidebar.value = true;

        // wait for first texture to load and only keep sequence from that point
        var atLeastOneTextureLoaded = Future.firstOf(gameLogoList.Select(gameLogo => gameLogo.textureFtr));
        // Whichever logo finishes first releases the banner, so one slow texture does not hold it
        // back.
        yield return WaitForFuture.coroutineWait(atLeastOneTextureLoaded);

        var timePassed = (Time.time - calledAt).seconds();
        // The delay counts from the coroutine's start, not from when loading ends: with a 1500 ms
        // delay and 400 ms spent loading, the wait is 1100 ms. Loading longer than the delay
        // clamps the wait to zero.
        var animationDelay = (delay - timePassed).max(Duration.zero, Duration.comparable);
        yield return new WaitForSeconds(animationDelay.seconds);

        // Fade in xPromo background banner
        var animation = backing._xpromoBackgroundBanner.DOFade(originalXpromoBackFade, 0.5f);
        animation.Play();

        // Tiles are revealed only after the banner fade ends.
        yield return animation.WaitForCompletion();

        // Each tile pops in on its own once its texture completes, so tiles may appear in any
        // order.
        foreach (var xPromoGame in xPromoGameList)
          xPromoGame.gameLogo.textureFtr.onComplete(_ => {
            xPromoGame.backing.gameObject.SetActive(true);
            scaleAnimationSequence(xPromoGame.backing.transform).Play();
          });
      }
      /// <summary>
      /// Starts flat (0.8 wide, 0 tall), grows to 1.1 tall in 0.15 s, widens to 1.1 in 0.3 s, then
      /// settles to 1 in 0.15 s, 0.6 s in all.
      /// </summary>
      static Sequence scaleAnimationSequence(Transform transformToAnimate) {
        transformToAnimate.localScale = new Vector3(0.8f, 0f, 1f);
            
        var first = transformToAnimate.DOScale(new Vector3(0.8f, 1.1f, 1f), 0.15f);
        var middle = transformToAnimate.DOScale(new Vector3(1.1f, 1.1f, 1f), 0.3f);
        var end = transformToAnimate.DOScale(new Vector3(1f, 1f, 1f), 0.15f);
        return DOTween.Sequence().Append(first).Append(middle).Append(end);
      }

      /// <summary>
      /// From() plays the move from local y -1000 back to the current position over 1 s with a
      /// bounce. The logo uses a 0.2 s delay and the play button 0.5 s.
      /// </summary>
      static void runAnimation(Transform t, float delay) =>
        t.DOLocalMoveY(-1000, 1).From().SetDelay(delay).SetEase(Ease.OutBounce);

      /// <summary>
      /// While the social panel is open, back toggles it and returns false; otherwise it returns
      /// true and leaves the panel alone.
      /// </summary>
      public override bool handleBack() {
        if (social.socialOpened) {
          social.changeState();
          return false;
        } else {
          return true;
        }
      }
    }
  }
}
