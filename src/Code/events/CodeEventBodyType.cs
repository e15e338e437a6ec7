/*
 * Event action that, when fired, switches a 2D rigidbody's body type to the configured value, for
 * example to dynamic.
 */
using AdvancedInspector;
using Code.events;
using com.beltelor.CalroRa.Concurrent;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.events {
  [AddComponentMenu("")]
  public sealed class CodeEventBodyType : CodeEvent {
    [SerializeField, NotNull] Rigidbody2D body;
    [SerializeField] RigidbodyType2D type;

    public override void onEvent() => body.bodyType = type;
  }
}
