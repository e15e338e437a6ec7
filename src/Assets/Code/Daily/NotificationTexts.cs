using System;
using com.beltelor.CalroRa.Extensions;
using UnityEngine;

namespace Assets.Code.Daily {
  /// <summary>A phone notification's title and message.</summary>
  public struct NotificationTexts {
    public readonly string title, message;

    public NotificationTexts(string title, string message) {
      this.title = title;
      this.message = message;
    }

    public override string ToString() => $"{title}: {message}";
  }

  /// <summary>Titles and messages to pick from, so reminders do not always read the same.</summary>
  [Serializable]
  public class NotificationTextsLists {
    public string[] titles = new string[0], messages = new string[0];

    /// <summary>A random title and message; the given ones where a list is empty.</summary>
    public NotificationTexts randomLocalNotificationText(string title, string message) =>
      new NotificationTexts(titles.random().getOrElse(title), messages.random().getOrElse(message));
  }
}
