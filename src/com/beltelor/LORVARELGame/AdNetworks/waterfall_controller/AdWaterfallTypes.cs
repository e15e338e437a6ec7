using System;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.LORVARELGame.AdNetworks.waterfall_controller {
  /// <summary>
  /// What one fetch of one network came to; sent to analytics per ad type.
  /// </summary>
  public enum AdFetchReportState : byte { Start, Delayed, Done, Fail, NoFill, AdExpired, IllegalStateSwitch }

  public delegate void AdFetchReport(AdNetwork network, AdFetchReportState state);

  /// <summary>
  /// A waterfall entry: not yet fetched, fetch asked for, or its ad handed out.
  /// </summary>
  public enum AdWaterfallState : byte { Initial, Ongoing, Consumed }

  public enum HasAd : byte { NoAd, HasAd }

  public struct AdWaterfallControllerConfig {
    /// <summary>
    /// Least time between two restarts of the waterfall from its top.
    /// </summary>
    public readonly Duration resetMinPeriod;
    /// <summary>
    /// After this a fetch counts as delayed and the next networks may start.
    /// </summary>
    public readonly Duration adFetchTimeout;

    public AdWaterfallControllerConfig(Duration resetMinPeriod, Duration adFetchTimeout) {
      this.resetMinPeriod = resetMinPeriod;
      this.adFetchTimeout = adFetchTimeout;
    }
  }

  public interface IAdWaterfallController<A> { }

  /// <summary>
  /// What a network answers to a fetch: an ad, a failure, or that its ad expired.
  /// </summary>
  public interface IAdStatus<A> { }

  public static class AdStatus<A> {
    public sealed class GotAd : IAdStatus<A> {
      public readonly A value;
      GotAd(A value) { this.value = value; }
      public static GotAd a(A value) => new GotAd(value);
      public override string ToString() => $"GotAd({value})";
    }

    public sealed class Failure : IAdStatus<A> {
      public static readonly Failure generalInstance = new Failure(AdFetchReportState.Fail);
      public static readonly Failure noFillInstance = new Failure(AdFetchReportState.NoFill);
      public readonly AdFetchReportState reportState;
      Failure(AdFetchReportState reportState) { this.reportState = reportState; }
      public override string ToString() => $"Failure({reportState})";
    }

    public sealed class AdExpired : IAdStatus<A> {
      public static readonly AdExpired instance = new AdExpired();
      public override string ToString() => nameof(AdExpired);
    }
  }

  public static class AdStatusExts {
    public static IAdStatus<B> mapGotAd<A, B>(this IAdStatus<A> status, Fn<A, B> mapper) {
      switch (status) {
        case AdStatus<A>.GotAd got: return AdStatus<B>.GotAd.a(mapper(got.value));
        case AdStatus<A>.Failure f:
          return f.reportState == AdFetchReportState.NoFill
            ? AdStatus<B>.Failure.noFillInstance : AdStatus<B>.Failure.generalInstance;
        default: return AdStatus<B>.AdExpired.instance;
      }
    }
  }

  /// <summary>
  /// Where a network is with its fetch, as the waterfall sees it.
  /// </summary>
  public interface IAdNetworkState<A> {
    /// <summary>
    /// The ready ad, if there is one.
    /// </summary>
    Option<A> value { get; }
  }

  public static class AdNetworkState {
    public static IAdNetworkState<A> ready<A>(A value) => new AdNetworkState<A>.Ready(value);
  }

  public static class AdNetworkState<A> {
    public abstract class Base : IAdNetworkState<A> {
      public virtual Option<A> value => Option<A>.None;
      public override string ToString() => GetType().Name;
    }
    public sealed class Started : Base { public static readonly Started instance = new Started(); }
    public sealed class StartedDelayed : Base { public static readonly StartedDelayed instance = new StartedDelayed(); }
    public sealed class NoAd : Base { public static readonly NoAd instance = new NoAd(); }
    /// <summary>
    /// Handed out and not yet consumed.
    /// </summary>
    public sealed class Retrieved : Base { public static readonly Retrieved instance = new Retrieved(); }
    public sealed class Ready : Base {
      readonly A ad;
      public Ready(A ad) { this.ad = ad; }
      public override Option<A> value => F.some(ad);
      public override string ToString() => $"Ready({ad})";
    }
  }

  public static class IAdNetworkStateExts {
    public static bool isStarted<A>(this IAdNetworkState<A> s) => s is AdNetworkState<A>.Started;
    public static bool isDelayed<A>(this IAdNetworkState<A> s) => s is AdNetworkState<A>.StartedDelayed;
    public static bool isFetching<A>(this IAdNetworkState<A> s) => s.isStarted() || s.isDelayed();
    public static bool isReady<A>(this IAdNetworkState<A> s) => s is AdNetworkState<A>.Ready;
    public static bool isConsuming<A>(this IAdNetworkState<A> s) => s is AdNetworkState<A>.Retrieved;
    public static bool noAd<A>(this IAdNetworkState<A> s) => s is AdNetworkState<A>.NoAd;
  }
}

namespace com.beltelor.LORVARELGame.AdNetworks.ad_fetch_report {
  using waterfall_controller;

  /// <summary>
  /// A network's answer read as what goes into the fetch report.
  /// </summary>
  public static class AdStatusReportExts {
    public static bool isAdExpired<A>(this IAdStatus<A> s) => s is AdStatus<A>.AdExpired;
    public static Option<AdStatus<A>.Failure> asFailure<A>(this IAdStatus<A> s) =>
      s is AdStatus<A>.Failure f ? F.some(f) : Option<AdStatus<A>.Failure>.None;
    public static Option<A> gotAdValue<A>(this IAdStatus<A> s) =>
      s is AdStatus<A>.GotAd g ? F.some(g.value) : Option<A>.None;
  }
}

namespace com.beltelor.LORVARELGame.AdNetworks.AdWaterfallController {
  /// <summary>
  /// An ad the waterfall handed out.
  /// </summary>
  public interface Ad { }

  public interface Ad<out A> : Ad { }
}
