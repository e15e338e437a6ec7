/*
 * LastSessionData is an immutable pair of last boot and last activity times, with value equality,
 * copy-with helpers and a binary serializer. AE_Bootup combines an optional last session, age and
 * gender into a "bootup" analytics event. Its session times are reported as seconds counted from
 * the moment crunchy is read.
 */
using System;
using System.Collections.Generic;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Data.typeclasses;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.LORVARELGame.Analytics {
  public struct LastSessionData : IEquatable<LastSessionData> {
    public readonly DateTime lastBootup, lastActivity;

    /// <summary>
    /// Reads the clock once so both fields hold the same local time.
    /// </summary>
    public static LastSessionData now {
      get { var now = DateTime.Now; return new LastSessionData(now, now); }
    }

    public override string ToString() {
      return $"{GetType().Name}[{nameof(lastBootup)}: {lastBootup}, {nameof(lastActivity)}: {lastActivity}]";
    }

    public bool Equals(LastSessionData other) { return lastBootup.Equals(other.lastBootup) && lastActivity.Equals(other.lastActivity); }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      return obj is LastSessionData && Equals((LastSessionData) obj);
    }

    /// <summary>
    /// Multiplying by 397 before the XOR usually gives swapped field values different hashes.
    /// unchecked lets the product wrap instead of throwing in a checked build.
    /// </summary>
    public override int GetHashCode() { unchecked { return (lastBootup.GetHashCode() * 397) ^ lastActivity.GetHashCode(); } }

    public static bool operator ==(LastSessionData left, LastSessionData right) { return left.Equals(right); }

    public static bool operator !=(LastSessionData left, LastSessionData right) { return !left.Equals(right); }

    public LastSessionData(DateTime lastBootup, DateTime lastActivity) {
      this.lastBootup = lastBootup;
      this.lastActivity = lastActivity;
    }

    /// <summary>
    /// The fields are readonly, so these return a changed copy and leave the original untouched.
    /// </summary>
    public LastSessionData withLastBootup(DateTime lastBootup) { return new LastSessionData(lastBootup, lastActivity); }
    public LastSessionData withLastActivity(DateTime lastActivity) { return new LastSessionData(lastBootup, lastActivity); }

    /// <summary>
    /// Writes lastBootup then lastActivity, and reading relies on the same order. Once both times
    /// are read, the mapping back always yields a value.
    /// </summary>
    public static ISerializedRW<LastSessionData> serializedRW = SerializedRW.map(
      SerializedRW.and(SerializedRW.dateTime, SerializedRW.dateTime),
      t => new LastSessionData(t._1, t._2).some(),
      lsd => F.t(lsd.lastBootup, lsd.lastActivity)
    );
  }

  public class AE_Bootup: IAnalyticsEvent, ICrunchyEvent {
    private readonly Option<LastSessionData> lastSessionData;
    private readonly Option<Age> playerAge;
    private readonly Option<Gender> gender;

    public AE_Bootup(Option<LastSessionData> lastSessionData, Option<Age> playerAge, Option<Gender> gender) {
      this.lastSessionData = lastSessionData;
      this.playerAge = playerAge;
      this.gender = gender;
    }

    /// <summary>
    /// Built anew on every read, so the second counts grow between reads. Age, gender and each
    /// session time are Option values passed through addOptAnd, and gender is spelled through
    /// Gender_.str.
    /// </summary>
    public CrunchyData crunchy { get {
      return new CrunchyData(
        "bootup",
        new Dictionary<string, string>()
        .addOptAnd("age", playerAge.map(Str.s))
        .addOptAnd("gender", gender.map(g => Str.s(g, Gender_.str)))
        .addOptAnd(
          "last_activity", lastSessionData.map(d => Str.s(d.lastActivity.secondsFromNow()))
        )
        .addOptAnd(
          "last_bootup", lastSessionData.map(d => Str.s(d.lastBootup.secondsFromNow()))
        )
      );
    } }
  }
}
