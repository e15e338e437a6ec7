/*
 * Extension that turns any IFirebaseEvent into the Either returned by FirebaseEvent.a, fed with
 * the event's name and its firebaseParams() map. The left side holds a list of strings and the
 * right side a FirebaseEvent.
 */
using System.Collections.Immutable;
using com.beltelor.CalroRa.Android.Bindings.com.google.firebase.analytics;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using JetBrains.Annotations;

namespace com.beltelor.LORVARELGame.Analytics {
  /// <summary>
  /// You can use syntax here:
  /// https://firebase.google.com/docs/reference/android/com/google/firebase/analytics/FirebaseAnalytics.Event
  /// </summary>
  public static class IConvertableToFirebaseEventExts {
    public static Either<ImmutableList<string>, FirebaseEvent> toFirebase(this IFirebaseEvent evt) =>
      FirebaseEvent.a(evt.eventName, evt.firebaseParams());
  }
}
