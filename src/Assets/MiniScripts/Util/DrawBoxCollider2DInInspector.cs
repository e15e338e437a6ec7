/*
 * Holds a serialized draw color and receives Unity's OnDrawGizmos editor callback.
 */
using com.beltelor.CalroRa.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.Util {
  class DrawBoxCollider2DInInspector : MonoBehaviour, IMB_OnDrawGizmos {
    [SerializeField]
    private Color drawColor = new Color();

    public void OnDrawGizmos() {
    }
  }
}
