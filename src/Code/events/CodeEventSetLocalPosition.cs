/*
 * When fired, moves the target to a fixed position relative to its parent, so the result follows
 * the parent's own position and rotation.
 */
using AdvancedInspector;
using Code.events;
using com.beltelor.CalroRa.Concurrent;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.events {
  [AddComponentMenu("")]
  public class CodeEventSetLocalPosition : CodeEvent {
    [SerializeField] Transform target;
    [SerializeField] Vector3 localPosition;
    
    public override void onEvent() {
      target.localPosition = localPosition;
    }
  }
}
