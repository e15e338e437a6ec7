using System;
using Assets.Code.Daily;
using com.beltelor.CalroRa.Logger;
using com.beltelor.LORVARELGame.Analytics;
using UnityEngine;

namespace Assets.Code.Init.LocalNotification {
  /// <summary>
  /// The reminders the game puts on the phone; one of each kind at a time.
  /// </summary>
  public enum LocalNotificationId { CAR_UNLOCK = 1 }

  /// <summary>
  /// Schedules and cancels reminders through the phone's notification scheduler (the CalroRa Java plugin).
  /// </summary>
  public class LocalNotifications {
    readonly AndroidJavaClass scheduler = new AndroidJavaClass("com.beltelor.calrora.LocalNotifications");

    public void schedule(LocalNotificationId id, DateTime at, NotificationTexts texts) =>
      scheduler.CallStatic(
        "schedule", (int) id, new DateTimeOffset(at).ToUnixTimeMilliseconds(), texts.title, texts.message
      );

    public void cancelNotification(LocalNotificationId id) => scheduler.CallStatic("cancel", (int) id);
  }

  public static class LocalNotificationScheduler {
    public static void scheduleCarUnlockReadyNotification(
      LocalNotifications notifications, DateTime at, NotificationTexts texts, ILog log, LORVARELAnalytics analytics
    ) {
      if (log.isDebug()) log.debug($"Scheduling car unlock reminder at {at}: {texts}");
      notifications.schedule(LocalNotificationId.CAR_UNLOCK, at, texts);
    }
  }
}
