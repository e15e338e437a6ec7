/*
 * Marks a level block's start, end and spawn points in the editor: it reports in the inspector
 * when a point is missing or not a direct child, flattens each point's world z to 0 on validation,
 * and draws a red death line when selected.
 */
using AdvancedInspector;
using com.beltelor.CalroRa.Components.Interfaces;
using UnityEngine;

namespace Code.LevelBlocks {
  public class LevelBlockBinding : MonoBehaviour, IMB_OnValidate, IMB_OnDrawGizmosSelected {
    public float deathOffset = -40;

    [Help(nameof(errorMsg))] public Transform startPos, endPos, spawnPos;

    private HelpItem errorMsg() {
      if (refNotSet) return new HelpItem(HelpType.Error, "Missing references");
      // Reached only when all three are set, so isParent never sees null.
      var isParentResult = isParent(startPos) && isParent(endPos) && isParent(spawnPos);
      if (!isParentResult) return new HelpItem(HelpType.Error, "One of the fields parent is not this object");
      return null;
    }

    private bool isParent(Transform trans) => trans.parent == transform;

    public void OnValidate() {
      resetAxisZ(startPos);
      resetAxisZ(endPos);
      resetAxisZ(spawnPos);
    }

    private static void resetAxisZ(Transform trans) {
      if (trans != null && trans.position.z != 0) {
        trans.position = new Vector3(trans.position.x, trans.position.y, 0);
      }
    }

    private bool refNotSet => startPos == null || endPos == null || spawnPos == null;

    public void OnDrawGizmosSelected() {
      if (refNotSet) return;
      var vStart = startPos.position;
      var vEnd = endPos.position;
      var vStartOff = new Vector3(vStart.x, vStart.y + deathOffset, vStart.z);
      // Both ends use the start point's y and z, so the line stays level even if endPos is higher;
      // with deathOffset -40 it sits 40 units below startPos.
      var vEndOff = new Vector3(vEnd.x, vStart.y + deathOffset, vStart.z);

      Debug.DrawLine(vStartOff, vEndOff, Color.red);
    }
  }
}
