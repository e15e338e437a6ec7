/*
 * Destroys its own GameObject delay seconds after the component starts.
 */
using UnityEngine;

namespace com.beltelor.CalroRa.Components {
  internal class DestroyAfter : MonoBehaviour {
    public float delay = 1f;

    internal void Start() {
      Destroy(gameObject, delay);
    }
  }
}
