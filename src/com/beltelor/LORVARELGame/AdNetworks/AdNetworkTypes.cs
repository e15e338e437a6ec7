using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.LORVARELGame.Configuration;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// What a network's SDK said about caching an ad.
  /// </summary>
  public enum CacheResult : byte { Ad, NoFill, Fail, Expired }

  public delegate void ReportAdEvents(AdEvent evt);
  /// <summary>
  /// Shows a fetched interstitial; its shown, clicked and closed events go to the report.
  /// </summary>
  public delegate void ShowInterstitialFn(ReportAdEvents report);
  /// <summary>
  /// Shows a fetched rewarded video; true when it was watched to the reward.
  /// </summary>
  public delegate Future<bool> ShowRewardedFn();

  public interface IAdNetworkProvider {
    AdNetwork network { get; }
    Option<LazyVal<BannerFns>> bannerFns { get; }
    Option<LazyVal<InterstitialFns>> interstitialFns { get; }
    Option<LazyVal<RewardedFns>> rewardedFns { get; }
    Option<LazyVal<LorvarelOfferwall>> offerwall { get; }
    AdNetworkSignals signals { get; }
  }

  /// <summary>
  /// A subject with one subscriber at a time: subscribing replaces the one before.
  /// </summary>
  public class SingleSubscriberSubject<A> : IObservable<A> {
    IObserver<A> observer;

    public void push(A value) => observer?.push(value);

    public ISubscription subscribe(IObserver<A> observer) {
      this.observer = observer;
      return new Subscription(() => { if (this.observer == observer) this.observer = null; });
    }
  }

  public abstract class AbstractOfferwallFns { }

  /// <summary>
  /// A network's offerwall and whether it pays more than the banner in its place.
  /// </summary>
  public class LorvarelOfferwall {
    public readonly AbstractOfferwallFns moreExpensiveThanBannerFns;
    public readonly OfferwallMoreExpensiveThanBanner moreExpensiveThanBanner;

    public LorvarelOfferwall(
      AbstractOfferwallFns moreExpensiveThanBannerFns, OfferwallMoreExpensiveThanBanner moreExpensiveThanBanner
    ) {
      this.moreExpensiveThanBannerFns = moreExpensiveThanBannerFns;
      this.moreExpensiveThanBanner = moreExpensiveThanBanner;
    }
  }
}
