using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.beltelor.CalroRa.Components.errors_in_your_face {
  /// <summary>
  /// Shows the last errors the engine logged on screen, over everything, while enabled.
  /// </summary>
  public static class ErrorsInYourFace {
    public class Init {
      readonly Queue<string> errors = new Queue<string>();
      bool enabledField;
      Text text;

      /// <param name="maxErrors">How many of the last errors are shown.</param>
      public Init(int maxErrors) {
        // Errors are gathered from construction on, whether shown or not.
        Application.logMessageReceived += (message, backtrace, type) => {
          // Only errors, exceptions and asserts count; warnings and plain logs are ignored.
          if (type != LogType.Error && type != LogType.Exception && type != LogType.Assert) return;
          // The oldest drop first: with maxErrors 3 and five errors logged, the last three stay.
          errors.Enqueue($"{type}: {message}");
          while (errors.Count > maxErrors) errors.Dequeue();
          refresh();
        };
      }

      public bool enabled { get => enabledField; set { enabledField = value; refresh(); } }

      void refresh() {
        var show = enabledField && errors.Count > 0;
        // Nothing is built until there is something to show.
        if (!show && !text) return;
        if (!text) {
          var canvas = new GameObject(nameof(ErrorsInYourFace)).AddComponent<Canvas>();
          // Kept across scene loads; the highest sorting order puts it above other canvases.
          Object.DontDestroyOnLoad(canvas.gameObject);
          canvas.sortingOrder = short.MaxValue;
          text = new GameObject("Errors").AddComponent<Text>();
          // Takes no clicks away from the UI below.
          text.raycastTarget = false;
          text.transform.SetParent(canvas.transform, false);
        }
        text.text = string.Join("\n", errors);
        // Hiding turns the canvas off, and it is kept for reuse.
        text.transform.parent.gameObject.SetActive(show);
      }
    }
  }
}
