/*
 * Defines one stateless event for four analytics back ends. GA gets a bare event named
 * "dconsole_invoked", and Firebase and Flurry get that name with their shared empty parameter
 * maps.
 */
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Android.Bindings.com.google.firebase.analytics;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.LORVARELGame.Analytics {
  public class AE_DConsoleInvoked : IConvertableToGAEvent, IFirebaseEvent, IFlurryEvent, ICrunchyEvent {
    public string eventName => "dconsole_invoked";
    public GoogleAnalytics.GAEvent toGA() => new GoogleAnalytics.GAEvent(eventName);
    public System.Collections.Generic.IDictionary<string, OneOf<string, long, double>> firebaseParams() =>
      FirebaseEvent.emptyParamsDoNotMutate;
    public System.Collections.Generic.IDictionary<string, string> flurryParams() =>
      FlurryEvent.emptyParamsDoNotMutate;
    /// <summary>
    /// Crunchy uses the type "dconsole", not eventName, with no query parameters. A new CrunchyData
    /// is built on every read.
    /// </summary>
    public CrunchyData crunchy => new CrunchyData("dconsole", CrunchyData.emptyParams);
  }
}
