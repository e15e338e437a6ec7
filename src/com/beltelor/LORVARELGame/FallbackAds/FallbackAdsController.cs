/*
 * Shows a full-screen house ad for another game. The MonoBehaviour holds the canvas, image,
 * background, exit and download buttons and three durations. Its nested Init wraps one instance
 * and exposes showInterstitial through interstitialFn only when it was given at least one
 * interstitial. Each show moves a saved index forward round-robin, loads that entry's texture
 * asynchronously, and plays a randomly chosen enter animation; its matching exit animation plays
 * on an exit or download click. After the exit animation the canvas is hidden and the texture
 * unloaded. isDisplaying blocks overlapping shows, and Dispose removes the debug-console hook.
 */
using System;
using DG.Tweening;
using JetBrains.Annotations;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Data.typeclasses;
using com.beltelor.CalroRa.dispose;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Components.Interfaces;
using com.beltelor.CalroRa.Components.DebugConsole;
using System.Collections.Immutable;

namespace com.beltelor.LORVARELGame.FallbackAds
{
  public class FallbackAdsController : MonoBehaviour, IMB_Awake
  {
    [SerializeField, NotNull]
    Canvas interstitialCanvas;
    [SerializeField, NotNull]
    UIClickForwarder downloadGameButton;
    [SerializeField, NotNull]
    UIClickForwarder exitButton;
    [SerializeField, NotNull]
    RawImage imageToDisplay;
    [SerializeField, NotNull]
    Image interstitialBackground;

    /// <summary>
    /// Hides the canvas until a show turns it on, and keeps it across scene loads so a show in
    /// progress is not destroyed by a scene change.
    /// </summary>
    public void Awake()
    {
      interstitialCanvas.gameObject.SetActive(false);
      DontDestroyOnLoad(interstitialCanvas.gameObject);
    }

    /// <summary>
    /// Runtime handle over a controller instance; construct it with the instance it should drive,
    /// and dispose it to unhook the debug console.
    /// </summary>
    public class Init : IDisposable
    {
      readonly FallbackAdsController backing;

      /// <summary>
      /// Both click streams are read from the buttons' forwarders on each access, so each
      /// subscription in startDisplay attaches to the current button.
      /// </summary>
      CalroRa.Reactive.IObservable<Unit> onDownloadClick => backing.downloadGameButton.onClick;
      CalroRa.Reactive.IObservable<Unit> onExitClick => backing.exitButton.onClick;

      readonly Fn<StartToEndAnimation> getRandomAnimation;

      /// <summary>
      /// Saved per player under a fixed key, so the rotation continues across sessions; the default
      /// of -1 makes the first show pick index 0, because (-1 + 1) % n = 0.
      /// </summary>
      readonly PrefVal<int> lastShownInterstitialIdx;
      /// <summary>
      /// Captured once here so each show can reset the background and image. A previous exit
      /// animation may have left them faded to 0 or scaled to zero.
      /// </summary>
      readonly Vector3 initialBackgroundScale;
      readonly float initialBackgroundAlpha;
      readonly float initialInterstitialAlpha;
      /// <summary>
      /// Callers check this Option before showing; it is empty when no interstitial was supplied.
      /// </summary>
      public readonly Option<ShowInterstitialFn> interstitialFn;

      readonly ImmutableList<FallbackInterstitialRuntime> interstitials;
      public bool isDisplaying { get; private set; }

      readonly DisposableTracker tracker = new DisposableTracker();
      readonly LORVARELAnalytics analytics;

      public Init(
        FallbackAdsController backing,
        System.Collections.Generic.IEnumerable<FallbackInterstitialRuntime> interstitials,
        LORVARELAnalytics analytics
      ) {
        this.backing = backing;
        this.analytics = analytics;

        // Seeded from whether the interstitial canvas is shown. While this is true,
        // showInterstitial does nothing.
        isDisplaying = backing.interstitialCanvas.gameObject.activeSelf;
        // Each pair couples an enter sequence with the exit sequence that undoes it, so a show
        // always closes with the matching motion.
        var animations = new[]
        {
          new StartToEndAnimation(fadeInInterstitial, fadeOutInterstitial),
          new StartToEndAnimation(scaleOutAndSpinInterstitial, scaleInAndSpinInterstitial),
          new StartToEndAnimation(dropInInterstitial, dropOutInterstitial)
        };
        // A new pair is picked on every call, so consecutive shows can use different animations.
        getRandomAnimation = () => animations.random().get;

        initialBackgroundScale = backing.interstitialBackground.transform.localScale;
        initialBackgroundAlpha = backing.interstitialBackground.color.a;
        initialInterstitialAlpha = backing.imageToDisplay.color.a;

        lastShownInterstitialIdx = PrefVal.player.integer("FallbackAdsController|lastShownInterstitialIdx", -1);

        // Copied once so the count used in the modulo in showInterstitial cannot change between
        // shows.
        this.interstitials = interstitials.ToImmutableList();
        // Set only for a non-empty list, which also keeps the modulo in showInterstitial from
        // dividing by zero.
        interstitialFn = this.interstitials.nonEmpty().opt<ShowInterstitialFn>(showInterstitial);

        // The handler is removed by the tracked Subscription when Dispose runs.
        DConsole.instance.onShow += onDConsoleShow;
        tracker.track(new Subscription(() => {
          if (Log.isDebug) Log.rdebug($"Unsubscribing from handlers: {this}");
          DConsole.instance.onShow -= onDConsoleShow;
        }));
      }

      void showInterstitial(ReportAdEvents report) {
        // A second call during a show, or while the texture is still loading, is dropped rather
        // than queued.
        if (isDisplaying) return;

        isDisplaying = true;

        // Example with 3 interstitials: a saved 2 becomes (2 + 1) % 3 = 0 and wraps to the first.
        // A saved value larger than the current list is also brought back into range, e.g. 5 gives
        // 6 % 3 = 0.
        lastShownInterstitialIdx.value = (lastShownInterstitialIdx.value + 1) % interstitials.Count;
        var interstitial = interstitials[lastShownInterstitialIdx.value];
        // Only the future (_2) is used; the ResourceRequest half of the pair is ignored.
        interstitial.loadTextureAsync()._2.onComplete(errorOrTexture => {
          errorOrTexture.voidFold(
            error => {
              // Clearing isDisplaying lets the next call try again, and that call moves on to the
              // next index instead of retrying this one.
              Log.error($"Error while loading {interstitial}: {error}");
              backing.interstitialCanvas.gameObject.SetActive(false);
              isDisplaying = false;
            },
            texture => {
              backing.interstitialCanvas.gameObject.SetActive(true);
              // The image stays hidden until the enter animation's OnStart turns it on, so the new
              // texture does not flash before the animation begins.
              backing.imageToDisplay.gameObject.SetActive(false);

              backing.imageToDisplay.texture = texture;
              // The texture is detached from the RawImage before Resources.UnloadAsset frees it.
              startDisplay(interstitial, report).onComplete(_ => {
                backing.interstitialCanvas.gameObject.SetActive(false);
                isDisplaying = false;
                backing.imageToDisplay.texture = null;
                Resources.UnloadAsset(texture);
              });
            }
          );
        });
      }

      /// <summary>
      /// Returns a future that completes only after the exit animation has finished, whichever
      /// button closed the ad.
      /// </summary>
      Future<Unit> startDisplay(FallbackInterstitialRuntime interstitialInfo, ReportAdEvents report) {
        return Future<Unit>.async(p => {
          report(AdEvent.Shown);
          analytics.report(new AE_LORVARELAds_FallbackInterstitial(AE_LORVARELAds_FallbackInterstitial.Kind.Shown, interstitialInfo.androidSKU));
          // Restores the background and image state saved in the constructor, undoing whatever the
          // previous exit animation left.
          backing.interstitialBackground.color = backing.interstitialBackground.color.withAlpha(initialBackgroundAlpha);
          backing.imageToDisplay.color = backing.imageToDisplay.color.withAlpha(initialInterstitialAlpha);
          backing.interstitialBackground.transform.localScale = initialBackgroundScale;

          // Start animation
          var animations = getRandomAnimation();
          // The exit button stays hidden for the whole enter animation. When that finishes, the
          // button is shown and grows from zero over 0.3 s after the interstitialShowFor delay.
          animations.start(backing.interstitialAppearIn.seconds).OnStart(() => {
            backing.exitButton.gameObject.SetActive(false);
            backing.imageToDisplay.gameObject.SetActive(true);
          }).OnComplete(() => {
            backing.exitButton.gameObject.SetActive(true);
            scaleOutTween(backing.exitButton.transform, 0.3f)
              .SetDelay(backing.interstitialShowFor.seconds)
              .Play();
          }).Play();

          // HOCK UP BUTTONS
          ISubscription exitClickSub = Subscription.empty;
          // Both subscriptions start empty so close can dispose them even before they are
          // assigned. Disposing both inside close stops a second click from running close again.
          ISubscription downloadClickSub = Subscription.empty;
          Action close = () => {
            exitClickSub.Dispose();
            downloadClickSub.Dispose();
            backing.exitButton.gameObject.SetActive(false);
            // The exit animation runs over interstitialCloseIn seconds, and only its completion
            // resolves the future that triggers cleanup in showInterstitial.
            animations.end(backing.interstitialCloseIn.seconds)
              .OnComplete(() => p.complete(F.unit))
              .Play();
          };
          exitClickSub = onExitClick.subscribe(_ => {
            report(AdEvent.Closed);
            close();
          });

          downloadClickSub = onDownloadClick.subscribe(_ => {
              // The tracking query is joined with '&', which expects the link to already carry a
              // query string, as the Google Play link built in the editor list does.
              var queryStringPart = GooglePlayTracking.queryStringPart(GeneratedBuildInfo.productShortName, "fallback_ads");
              analytics.report(new AE_LORVARELAds_FallbackInterstitial(AE_LORVARELAds_FallbackInterstitial.Kind.Clicked, interstitialInfo.androidSKU));
              report(AdEvent.Clicked);
              Application.OpenURL($"{interstitialInfo.link.s()}&{queryStringPart.s()}");
              close();
          });
        });
      }

      void onDConsoleShow(DConsole dc) {
        // Runs on every console open; it adds a check for whether any interstitial is left and a
        // button that forces a show.
        var reg = dc.registrarFor("FallbackAdsController");
        reg.register("Are there fallback interstitials?", () => !interstitials.isEmpty());
        reg.register("Display fallback interstitial", () => {
          foreach (var fn in interstitialFn) {
            // The debug show passes a reporter that ignores all ad events.
            fn(evt => {});
          }
        });
      }

      /// <summary>
      /// Only the console hook is tracked, so disposing does not hide a show that is in progress.
      /// </summary>
      public void Dispose() => tracker.Dispose();

      /** Animation definitions **/
      static Tween scaleOutTween(Transform transform, float scaleOutTime) => transform.DOScale(Vector3.zero, scaleOutTime).From().Pause();
      /// <summary>
      /// Each helper returns a paused tween for a sequence to drive. The From() variants animate
      /// from the given value to the current one; the others animate toward it.
      /// </summary>
      static Tween scaleInTween(Transform transform, float scaleInTime) => transform.DOScale(Vector3.zero, scaleInTime).Pause();
      /// <summary>
      /// times whole turns on the z axis. FastBeyond360 keeps full turns from collapsing to none,
      /// and a negative count spins the other way.
      /// </summary>
      static Tween spinTween(Transform transform, int times, float spinTime) => transform.DORotate(new Vector3(0, 0, times) * 360, spinTime, RotateMode.FastBeyond360).Pause();
      static Tween fadeInTween(RawImage image, float fadeTime) => image.DOFade(0f, fadeTime).From().Pause();
      static Tween fadeOutTween(RawImage image, float fadeTime) => image.DOFade(0f, fadeTime).Pause();
      /// <summary>
      /// Starts one rect height above the current position and bounces down into place.
      /// </summary>
      static Tween dropFromAboveScreen(RectTransform transform, float dropTime) {
        var transformHeight = transform.rect.height;
        var currentPosition = transform.position;
        var positionAboveScreen = currentPosition.y + transformHeight;
        return transform.DOMoveY(positionAboveScreen, dropTime).From().SetEase(Ease.OutBounce).Pause();
      }
      /// <summary>
      /// Sinks one rect height with a back-ease, then snaps back to the saved position so the next
      /// show starts from the layout spot.
      /// </summary>
      static Tween dropBelowScreen(RectTransform transform, float dropTime) {
        var transformHeight = transform.rect.height;
        var currentPosition = transform.position;
        return transform.DOMoveY(currentPosition.y - transformHeight, dropTime).SetEase(Ease.InBack).OnComplete(() => {
          transform.position = currentPosition;
        }).Pause();
      }

      /// <summary>
      /// The background spins twice while scaling in from zero, then gives a short punch of one
      /// eighth scale over the same time.
      /// </summary>
      TimedSequence scaleOutAndSpinInterstitial => time => DOTween.Sequence()
        .Append(scaleOutTween(backing.interstitialBackground.transform, time)).Join(spinTween(backing.interstitialBackground.transform, -2, time))
        .Append(backing.interstitialBackground.transform.DOPunchScale(Vector3.one / 8, time, 7, 0.7f))
        .Pause();

      TimedSequence scaleInAndSpinInterstitial => time => DOTween.Sequence()
        .Append(scaleInTween(backing.interstitialBackground.transform, time)).Join(spinTween(backing.interstitialBackground.transform, 2, time))
        .Pause();

      /// <summary>
      /// Background and image fade in together from zero alpha.
      /// </summary>
      TimedSequence fadeInInterstitial => time => DOTween.Sequence()
        .Append(backing.interstitialBackground.DOFade(0f, time).From()).Join(fadeInTween(backing.imageToDisplay, time))
        .Pause();

      TimedSequence fadeOutInterstitial => time => DOTween.Sequence()
        .Append(backing.interstitialBackground.DOFade(0f, time)).Join(fadeOutTween(backing.imageToDisplay, time))
        .Pause();

      TimedSequence dropInInterstitial => time => DOTween.Sequence()
        .Append(dropFromAboveScreen(backing.interstitialBackground.rectTransform, time))
        .Pause();

      TimedSequence dropOutInterstitial => time => DOTween.Sequence()
        .Append(dropBelowScreen(backing.interstitialBackground.rectTransform, time))
        .Pause();
    }

    /// <summary>
    /// Builds a paused sequence whose steps each last the given number of seconds.
    /// </summary>
    delegate Sequence TimedSequence(float time);

    struct StartToEndAnimation
    {
      public readonly TimedSequence start, end;
      public StartToEndAnimation(TimedSequence start, TimedSequence end) {
        this.start = start;
        this.end = end;
      }
    }

    /// <summary>
    /// Enter-animation length, delay before the exit button grows in, and exit-animation length,
    /// all editable in the inspector.
    /// </summary>
    [SerializeField]
    Duration interstitialAppearIn = 1.second();
    [SerializeField]
    Duration interstitialShowFor = 3.seconds();
    [SerializeField]
    Duration interstitialCloseIn = 1.second();
  }
}
