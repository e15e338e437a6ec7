/*
 * Moves objectToMove to the world position of the given target transform and leaves its rotation
 * unchanged.
 */
using UnityEngine;

namespace Assets.MiniScripts.Util {
  class ChangePosition : MonoBehaviour {
    [SerializeField]
    private Transform objectToMove;

    public void MoveToPosition(Transform target) {
      objectToMove.position = target.position;
    }
  }
}
