using UnityEngine;

namespace Assets.Code.Screens.Forwarded {
  /// <summary>The world's car select screen prefab.</summary>
  public abstract class CarSelectScreenBase : MonoBehaviour { }
}
