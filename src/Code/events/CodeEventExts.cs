/*
 * Helpers that fire each event in an array in order, treating a null array as nothing to do.
 */
using com.beltelor.CalroRa.Extensions;

namespace Code.events {
  public static class CodeEventExts {
    public static void invoke(this CodeEvent[] evts) {
      if (evts == null) return;
      foreach (var evt in evts) evt.onEvent();
    }

    public static void invoke(this CodeEventGameObject[] evts, UnityEngine.GameObject go) {
      if (evts == null) return;
      foreach (var evt in evts) evt.onEvent(go);
    }

    /// <summary>
    /// True only for a non-null array with at least one element.
    /// </summary>
    public static bool isSet(this CodeEventBase[] evts) => evts != null && evts.nonEmpty();
  }
}
