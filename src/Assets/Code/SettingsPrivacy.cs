using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Reactive;

namespace Assets.Code {
  public static partial class Settings {
    /// <summary>
    /// The youngest age at which data may be collected, with the player's leave.
    /// </summary>
    public const uint DATA_COLLECTION_MIN_AGE = 13;
    public static bool dataCollectionAllowed(Age age) => age.value >= DATA_COLLECTION_MIN_AGE;

    static IRxRef<bool> _userAllowsDataCollection, _localNotificationsEnabled;

    /// <summary>
    /// The player's own choice on data collection; yes until they say no.
    /// </summary>
    public static IRxRef<bool> userAllowsDataCollection =>
      _userAllowsDataCollection ??= PrefVal.player.boolean("settings-data-collection", true).toRxRef();

    /// <summary>
    /// Whether the game may put reminders on the phone; on until the player turns it off.
    /// </summary>
    public static IRxRef<bool> localNotificationsEnabled =>
      _localNotificationsEnabled ??= PrefVal.player.boolean("settings-local-notifications", true).toRxRef();
  }
}
