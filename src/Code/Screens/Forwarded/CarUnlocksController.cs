/*
 * Tracks the cooldown before the next car can be unlocked and how many cars have been unlocked,
 * both kept in player prefs and exposed as reactive values. Each change of the availability time
 * cancels the pending car-unlock notification and schedules a new one when that time is still
 * ahead, locked cars remain and notifications are enabled. Debug console commands to reset or skip
 * the cooldown and clear the count are registered while the controller lives; Dispose detaches
 * them and ends the subscription.
 */
using System;
using Assets.Code.Configuration;
using Assets.Code.Init.LocalNotification;
using Assets.Code.Daily;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.dispose;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Reactive;

namespace Code.Screens.Forwarded {
  public class CarUnlocksController : IDisposable {
    private readonly Func<bool> areThereLockedCars;
    private readonly LocalNotifications notifications;
    public readonly NewCarUnlockingModelCfg config;

    public IRxVal<DateTime> carAvailableAt => _carAvailableAt;
    public IRxVal<int> unlockedCarTimes => _unlockedCarTimes;
    /// <summary>
    /// Price depends on the time left, read fresh from the clock on each access.
    /// </summary>
    public int currentPrice => config.carUnlockPrice(remainingUnlockTime);
    public Duration remainingUnlockTime => (_carAvailableAt.value - DateTime.Now).toDuration();
    public DateTime nextUnlockTime => DateTime.Now + config.carUnlockCooldown;

    readonly com.beltelor.CalroRa.dispose.DisposableTracker tracker = new com.beltelor.CalroRa.dispose.DisposableTracker();

    public CarUnlocksController(
      NewCarUnlockingModelCfg config, Func<bool> areThereLockedCars,
      LocalNotifications notifications, LORVARELAnalytics analytics
    ) {
      this.notifications = notifications;
      this.config = config;
      this.areThereLockedCars = areThereLockedCars;

      // The default is computed at construction, so a player with nothing stored starts with a
      // full cooldown rather than an available car.
      _carAvailableAt = 
        PrefVal.player.dateTime("car-unlock-cooldown", nextUnlockTime)
        .toRxRef();

      var unlockedCarTimesPref = PrefVal.player.integer("unlocked-car-times", defaultValue: 0);
      _unlockedCarTimes = unlockedCarTimesPref.toRxRef();

      tracker.track(
        _carAvailableAt.subscribe(availableAt => {
          notifications.cancelNotification(LocalNotificationId.CAR_UNLOCK);
          // Setting the time to now, as setTimerToZero does, fails this check, so the old
          // notification is cancelled and none replaces it.
          if (availableAt > DateTime.Now) {
            if (areThereLockedCars() && Assets.Code.Settings.localNotificationsEnabled.value) {
              LocalNotificationScheduler.scheduleCarUnlockReadyNotification(
                notifications,
                availableAt,
                new NotificationTexts(title: "Car ready to be unlocked!", message: "Click here to open the game and unlock your new car!"),
                Log.defaultLogger,
                analytics
              );
            }
          }
        })
      );

      DConsole.OnShow onShow = dc => onDConsoleShow(dc, unlockedCarTimes: unlockedCarTimesPref);
      DConsole.instance.onShow += onShow;
      // Wrapping the unhook in a Subscription lets the tracker remove the console handler on
      // Dispose together with the notification subscription.
      tracker.track(new com.beltelor.CalroRa.Reactive.Subscription(() => {
        if (Log.isDebug) Log.rdebug($"Unsubscribing from handlers: {this}");
        DConsole.instance.onShow -= onShow;
      }));
    }

    public void resetTimer() => _carAvailableAt.value = nextUnlockTime;
    public void setTimerToZero() => _carAvailableAt.value = DateTime.Now;

    /// <summary>
    /// Increments the count and restarts a full cooldown from now.
    /// </summary>
    public void carUnlocked() {
      _unlockedCarTimes.value++;
      resetTimer();
    }

    public void checkIfThereAreCarsAvailable() {
      if (!areThereLockedCars()) notifications.cancelNotification(LocalNotificationId.CAR_UNLOCK);
    }

    private void onDConsoleShow(DConsole dc, PrefVal<int> unlockedCarTimes) {
      var registrar = dc.registrarFor("CarSelectScreen");
      registrar.register("resetCarCooldownTimer", resetTimer);
      registrar.register("skipCarCooldownTime", setTimerToZero);
      registrar.register("unlockedCarTimes = 0", () => unlockedCarTimes.value = 0);
    }

    private readonly com.beltelor.CalroRa.Reactive.IRxRef<DateTime> _carAvailableAt;
    private readonly com.beltelor.CalroRa.Reactive.IRxRef<int> _unlockedCarTimes;

    public void Dispose() => tracker.Dispose();
  }
}
