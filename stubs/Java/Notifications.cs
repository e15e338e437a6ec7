// Stand-in for the CalroRa Java plugin's local notifications: the phone's notification scheduler
// keeps what is scheduled (by id) and the ids cancelled, for a host or a test to read.
using System.Collections.Generic;
using UnityEngine;

namespace Java {
  [JavaClass("com.beltelor.calrora.LocalNotifications")]
  public class LocalNotifications {
    public struct Scheduled {
      public long atMillis;
      public string title, message;
    }

    public static readonly Dictionary<int, Scheduled> scheduled = new Dictionary<int, Scheduled>();
    public static readonly List<int> cancelled = new List<int>();

    public static void schedule(int id, long atMillis, string title, string message) =>
      scheduled[id] = new Scheduled { atMillis = atMillis, title = title, message = message };

    public static void cancel(int id) {
      scheduled.Remove(id);
      cancelled.Add(id);
    }
  }
}
