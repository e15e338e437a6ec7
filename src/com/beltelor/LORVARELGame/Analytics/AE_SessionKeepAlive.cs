/*
 * Defines the keep-alive event used by keep-alive stages. An abstract base holds the name, and GA
 * and Crunchy each get one singleton variant. The constructors are private, so each variant is
 * reachable only through its static instance.
 */
namespace com.beltelor.LORVARELGame.Analytics {
  public abstract class AE_SessionKeepAlive : IAnalyticsEvent {
    public const string EVENT_NAME = "session_keep_alive";
  }
  public class AE_GASessionKeepAlive : 
    AE_SessionKeepAlive, INamedAnalyticsEvent, IConvertableToGA, IConvertableToGAEvent {
    public static readonly AE_GASessionKeepAlive instance = new AE_GASessionKeepAlive();

    /// <summary>
    /// Built once and returned by every toGA call.
    /// </summary>
    static readonly GoogleAnalytics.GAEvent gaEvent = new GoogleAnalytics.GAEvent(EVENT_NAME);
    AE_GASessionKeepAlive() { }
    public string eventName => EVENT_NAME;
    public GoogleAnalytics.GAEvent toGA() => gaEvent;
  }

  public class AE_CrunchySessionKeepAlive : AE_SessionKeepAlive, ICrunchyEvent {
    public static readonly AE_CrunchySessionKeepAlive instance = new AE_CrunchySessionKeepAlive();
    AE_CrunchySessionKeepAlive() { }
    public CrunchyData crunchy => new CrunchyData(EVENT_NAME, CrunchyData.emptyParams);
  }
}
