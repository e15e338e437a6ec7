using System.Collections.Generic;
using com.beltelor.CalroRa.Data;
using com.beltelor.GoogleAnalytics;

namespace com.beltelor.LORVARELGame.Analytics {
  /// <summary>
  /// Anything the analytics stack takes; what each service gets is told by the other interfaces.
  /// </summary>
  public interface IAnalyticsEvent { }

  /// <summary>
  /// An event known by name: the allow-list, Firebase and Flurry go by it.
  /// </summary>
  public interface INamedAnalyticsEvent : IAnalyticsEvent {
    string eventName { get; }
  }

  /// <summary>
  /// Sent to the collector.
  /// </summary>
  public interface ICrunchyEvent : IAnalyticsEvent {
    CrunchyData crunchy { get; }
  }

  public interface IFirebaseEvent : INamedAnalyticsEvent {
    IDictionary<string, OneOf<string, long, double>> firebaseParams();
  }

  public interface IFlurryEvent : INamedAnalyticsEvent {
    IDictionary<string, string> flurryParams();
  }

  /// <summary>
  /// Sent to Google Analytics as whichever of the hit kinds below it also is.
  /// </summary>
  public interface IConvertableToGA : IAnalyticsEvent { }
  public interface IConvertableToGAEvent : IConvertableToGA { GAEvent toGA(); }
  public interface IConvertableToGAEvents : IConvertableToGA { IEnumerable<GAEvent> toGA(); }
  public interface IConvertableToGAAppView : IConvertableToGA { GAAppView toGA(); }
  public interface IConvertableToGATiming : IConvertableToGA { GATiming toGA(); }
  public interface IConvertableToGATimings : IConvertableToGA { IEnumerable<GATiming> toGA(); }
}
