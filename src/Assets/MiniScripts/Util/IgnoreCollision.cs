/*
 * On every enable, passes each configured pair to Physics2D.IgnoreCollision. This turns collision
 * between the two colliders off when ignore is set and back on when it is cleared.
 */
using AdvancedInspector;
using com.beltelor.CalroRa.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.Util {
  class IgnoreCollision : MonoBehaviour, IMB_OnEnable {
    [CreateDerived]
    [NotNull, SerializeField]
    private Colliders[] colliders = null;

    public void OnEnable() {
      foreach (var c in colliders) {
        Physics2D.IgnoreCollision(c.collider1, c.collider2, c.ignore);
      }
    }

    [System.Serializable]
    struct Colliders {
      [UnityEngine.SerializeField, NotNull]
      public Collider2D collider1;

      [SerializeField, NotNull]
      public Collider2D collider2;

      [SerializeField]
      public bool ignore;
    }
  }
}
