/*
 * Stores an ID alongside a CodeEvent list; the component holds only this data.
 */
using AdvancedInspector;
using Code.events;
using UnityEngine;

namespace Assets.MiniScripts.Util {
  class ReferenceEvent : MonoBehaviour {
    [SerializeField]
    public int ID;
    [SerializeField, CreateDerived]
    public CodeEvent[] codeEvent;
  }
}
