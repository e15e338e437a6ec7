/*
 * Reports a "retention" event with the first boot time and, when known, the last boot time. Each
 * is converted to seconds from the moment crunchy is read, so reading it later gives larger
 * counts.
 */
using System.Collections.Generic;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Data.typeclasses;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.LORVARELGame.Analytics {
  public class AE_Retention : IAnalyticsEvent, ICrunchyEvent {
    private readonly System.DateTime firstBootupTime;
    private readonly Option<System.DateTime> lastBootupTime;

    public AE_Retention(System.DateTime firstBootupTime, Option<System.DateTime> lastBootupTime) {
      this.firstBootupTime = firstBootupTime;
      this.lastBootupTime = lastBootupTime;
    }

    public CrunchyData crunchy { get {
      return new CrunchyData(
        "retention",
        new Dictionary<string, string>()
        .addAnd("first_bootup", firstBootupTime.secondsFromNow().s())
        .addOptAnd(
          "last_bootup", lastBootupTime.map(_ => _.secondsFromNow().s())
        )
      );
    } }
  }
}
