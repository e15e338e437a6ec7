using UnityEngine.EventSystems;

namespace UnityEngine.UI {
  /// <summary>
  /// Scales target evenly so that content of referenceSize fits in this object's rect, keeping its
  /// aspect; redone whenever the rect changes size.
  /// </summary>
  [RequireComponent(typeof(RectTransform))]
  public class AspectRatioScalerNew : UIBehaviour {
    [SerializeField] protected Transform target;
    [SerializeField] Vector2 referenceSize = new Vector2(1280, 720);

    protected override void OnRectTransformDimensionsChange() {
      var size = ((RectTransform) transform).rect.size;
      var scale = Mathf.Min(size.x / referenceSize.x, size.y / referenceSize.y);
      target.localScale = new Vector3(scale, scale, 1);
    }
  }
}
