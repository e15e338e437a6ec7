/*
 * Fires its nested events when all, or any, of the checked objects still exist, depending on the
 * mode.
 */
using System.Linq;
using AdvancedInspector;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.events {
  [AddComponentMenu("")]
  public class CodeEventIfObjectsAlive : CodeEvent {
    enum Mode : byte { All, Any }

    [SerializeField] Mode mode = Mode.All;
    [SerializeField] Object[] objectsToCheck;
    [SerializeField] CodeEvent[] codeEvents;
    
    public override void onEvent() {
      // isSet is checked first, so the objects are not tested when there is nothing to fire.
      if (codeEvents.isSet() && check()) codeEvents.invoke();
    }

    /// <summary>
    /// With an empty list, All passes and Any fails.
    /// </summary>
    bool check() => mode == Mode.All
      ? objectsToCheck.All(o => o)
      : objectsToCheck.Any(o => o);
  }
}
