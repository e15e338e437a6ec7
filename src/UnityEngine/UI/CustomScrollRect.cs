using com.beltelor.CalroRa.Reactive;
using JetBrains.Annotations;

namespace UnityEngine.UI {
  /// <summary>
  /// A horizontal scroll area: the content slides inside the viewport. Its flag says whether the
  /// content is wider than the viewport, so there is something to scroll.
  /// </summary>
  public class CustomScrollRect : MonoBehaviour {
    [SerializeField, NotNull] RectTransform content;
    [SerializeField, NotNull] RectTransform viewport;

    readonly IRxRef<bool> _contentFitsHorizontal = RxRef.a(false);
    public IRxVal<bool> contentFitsHorizontal => _contentFitsHorizontal;

    float overflow => content.rect.width - viewport.rect.width;

    /// <summary>
    /// 0 shows the content's left end, 1 its right end.
    /// </summary>
    public float horizontalNormalizedPosition {
      get => overflow <= 0 ? 0 : -content.anchoredPosition.x / overflow;
      set => content.anchoredPosition = new Vector2(-Mathf.Clamp01(value) * Mathf.Max(0, overflow), content.anchoredPosition.y);
    }

    void Update() => _contentFitsHorizontal.value = overflow > 0;
  }
}
