/*
 * Holds ad event names and per-format function holders that keep exceptions from ad network calls
 * from reaching callers. BannerFns, InterstitialFns and RewardedFns each take an AdWaterfallInit
 * and rebuild it with the same network, a fetch call that logs errors instead of throwing, and a
 * status stream whose ad functions are wrapped the same way via mapGotAd. The two offerwall
 * holders wrap their actions when constructed. SingleSubscriberAdEventListeners forwards three
 * event subjects into one ReportAdEvents callback.
 */
using System;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.LORVARELGame.AdNetworks.waterfall_controller;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public enum AdEvent {
    Shown, Clicked, Closed
  }
  public static class AdEvent_ {
    /// <summary>
    /// Gives each event its lowercase name; any other value, such as one cast from an integer,
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public static string asStr(this AdEvent evt) {
      switch (evt) {
        case AdEvent.Shown: return "shown";
        case AdEvent.Clicked: return "clicked";
        case AdEvent.Closed: return "closed";
        default: throw new ArgumentOutOfRangeException(nameof(evt), evt, null);
      }
    }
  }

  public class SingleSubscriberAdEventListeners {
    public readonly SingleSubscriberSubject<Unit> shown =  new SingleSubscriberSubject<Unit>();
    public readonly SingleSubscriberSubject<Unit> clicked = new SingleSubscriberSubject<Unit>();
    public readonly SingleSubscriberSubject<Unit> closed = new SingleSubscriberSubject<Unit>();

    /// <summary>
    /// Routes each subject's emissions to the one report callback, tagged with the matching
    /// AdEvent; the Unit payload is ignored.
    /// </summary>
    public void subscribe(ReportAdEvents report) {
      shown.subscribe(_ => report(AdEvent.Shown));
      clicked.subscribe(_ => report(AdEvent.Clicked));
      closed.subscribe(_ => report(AdEvent.Closed));
    }
  }
  
  public struct BannerShowHideFns {
    public readonly Action show, hide;

    public BannerShowHideFns(Action show, Action hide) {
      this.show = show;
      this.hide = hide;
    }
  }

  public class BannerFns {
    public readonly AdWaterfallInit<BannerShowHideFns> init;

    public BannerFns(AdWaterfallInit<BannerShowHideFns> init) {
      // Inside the constructor, init is the parameter, not the field; the field receives a new
      // AdWaterfallInit with the same network whose fetch and produced functions are wrapped.
      this.init = new AdWaterfallInit<BannerShowHideFns>(
        init.network,
        // Wrap the fetch call so that there is no exception here.
        () => {
          try {
            init.startFetch();
          }
          catch (Exception e) {
            if (Log.isError) Log.error($"Error while fetching {init.network} banner", e);
          }
        },
        // Wrap all the produced functions so that exceptions in these too are caught.
        init.adStatusChanged.map(adStatus => adStatus.mapGotAd(wrapFns))
      );
    }

    private BannerShowHideFns wrapFns(BannerShowHideFns fns) => new BannerShowHideFns(
      wrapFn(fns.show, "showing"), wrapFn(fns.hide, "hiding")
    );

    /// <summary>
    /// Exceptions from fn are logged with the action name, such as "showing", and swallowed, so a
    /// failing show or hide does not reach the caller.
    /// </summary>
    private Action wrapFn(Action fn, string type) => () => {
      try {
        fn();
      }
      catch (Exception e) {
        if (Log.isError) Log.error($"Error while {type} {init.network} banner", e);
      }
    };
  }

  public class InterstitialFns {
    public readonly AdWaterfallInit<ShowInterstitialFn> init;

    public InterstitialFns(AdWaterfallInit<ShowInterstitialFn> init) {
      this.init = new AdWaterfallInit<ShowInterstitialFn>(
        init.network,
        // Wrap the fetch call so that there is no exception here.
        () => {
          try {
            init.startFetch();
          }
          catch (Exception e) {
            if (Log.isError) Log.error($"Error while fetching {init.network} interstitial", e);
          }
        },
        // Wrap all the produced functions so that exceptions in these too are caught.
        init.adStatusChanged.map(adStatus => adStatus.mapGotAd(wrapFn))
      );
    }

    /// <summary>
    /// The report callback is passed through unchanged; only exceptions thrown while fn runs are
    /// caught.
    /// </summary>
    private ShowInterstitialFn wrapFn(ShowInterstitialFn fn) => report => {
      try {
        fn(report);
      }
      catch (Exception e) {
        if (Log.isError) Log.error($"Error while showing {init.network} interstitial", e);
      }
    };
  }

  public class RewardedFns {
    public readonly AdWaterfallInit<ShowRewardedFn> init;

    public RewardedFns(AdWaterfallInit<ShowRewardedFn> init) {
      this.init = new AdWaterfallInit<ShowRewardedFn>(
        init.network,
        () => {
          try {
            init.startFetch();
          }
          catch (Exception e) {
            Log.error($"Error while fetching {init.network} incentivized", e);
          }
        },
        init.adStatusChanged.map(adStatus => adStatus.mapGotAd(wrapFn))
      );
    }

    /// <summary>
    /// A synchronous throw from fn yields an already completed future of false, so callers still
    /// get a future; failures inside a returned future are not caught here.
    /// </summary>
    private ShowRewardedFn wrapFn(ShowRewardedFn fn) => () => {
      try {
        return fn();
      }
      catch (Exception e) {
        if (Log.isError) Log.error($"Error while showing {init.network} incentivized", e);
      }

      return Future<bool>.successful(false);
    };
  }

  /** void enable(), void disable(); */
  public class SdkHandledOfferwallFns : AbstractOfferwallFns {
    public readonly AdNetwork network;
    public readonly Action enable, disable;

    public SdkHandledOfferwallFns(AdNetwork network, Action enable, Action disable) {
      this.network = network;
      // The lambda calls the enable parameter, which shadows the field, so the wrapper invokes the
      // original action rather than itself.
      this.enable = () => {
        try {
          enable();
        }
        catch (Exception e) {
          Log.error($"Error while enabling SDK handled offerwall {network}", e);
        }
      };
      this.disable = () => {
        try {
          disable();
        }
        catch (Exception e) {
          Log.error($"Error while disabling SDK handled offerwall {network}", e);
        }
      };
    }

    /// <summary>
    /// True calls the wrapped enable and false the wrapped disable; both log errors instead of
    /// throwing.
    /// </summary>
    public void setEnabled(bool enabled) {
      if (enabled) enable();
      else disable();
    }
  }

  /** void show(); */
  public class GameHandledOfferwallFns {
    public readonly AdNetwork network;
    public readonly IRxVal<bool> isReady;
    public readonly Action show;

    public GameHandledOfferwallFns(
      AdNetwork network, IRxVal<bool> isReady, Action show
    ) {
      this.network = network;
      this.isReady = isReady;
      // As in the SDK handled offerwall, show here is the parameter, so the field wraps the
      // original action.
      this.show = () => {
        try {
          show();
        }
        catch (Exception e) {
          Log.error($"Error while showing game handled offerwall {network}", e);
        }
      };
    }
  }
}
