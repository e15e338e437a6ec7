/*
 * Fires its nested events only while the checked object exists; Unity's truth test is false once
 * the object is destroyed or unset.
 */
using AdvancedInspector;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.events {
  [AddComponentMenu("")]
  public class CodeEventIfObjectAlive : CodeEvent {
    [SerializeField] Object objectToCheck;
    [SerializeField] CodeEvent[] codeEvents;
    
    public override void onEvent() {
      if (objectToCheck) codeEvents.invoke();
    }
  }
}
