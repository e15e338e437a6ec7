using System;
using com.beltelor.CalroRa.Extensions;
using UnityEngine;

namespace Assets.Code.Daily {
  /// <summary>
  /// The title and message of a local notification.
  /// </summary>
  public class NotificationTexts {
    public readonly string title, message;
    public NotificationTexts(string title, string message) { this.title = title; this.message = message; }
  }

  /// <summary>
  /// Titles and messages to pick notifications from.
  /// </summary>
  [Serializable]
  public class NotificationTextsLists {
    [SerializeField] string[] titles = new string[0], messages = new string[0];

    /// <summary>
    /// A random title and message; a list left empty gives the default.
    /// </summary>
    public NotificationTexts randomLocalNotificationText(string defaultTitle, string defaultMessage) =>
      new NotificationTexts(titles.random().getOrElse(defaultTitle), messages.random().getOrElse(defaultMessage));
  }
}
