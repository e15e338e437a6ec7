// Stand-in for Unity's UI, nothing drawn: RectTransform (it takes the place of the object's
// Transform) gives a rect from its anchors, its parent's rect and sizeDelta, and when that size
// changes sends OnRectTransformDimensionsChange to its object and on to its children. A root
// Canvas is the size of the screen. Graphics keep their colour, Image its sprite and fill, Text
// its text, Slider its value. Pointer events reach IPointer*Handler components through
// ExecuteEvents.Execute, unless an active full-screen raycast target on a canvas of a higher sorting
// order covers the target.
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine {
  public class RectTransform : Transform {
    Vector2 anchorMinF = new Vector2(0.5f, 0.5f), anchorMaxF = new Vector2(0.5f, 0.5f);
    Vector2 sizeDeltaF = new Vector2(100, 100), pivotF = new Vector2(0.5f, 0.5f);
    Vector2 lastSize;

    public Vector2 anchorMin { get => anchorMinF; set { anchorMinF = value; resized(); } }
    public Vector2 anchorMax { get => anchorMaxF; set { anchorMaxF = value; resized(); } }
    public Vector2 sizeDelta { get => sizeDeltaF; set { sizeDeltaF = value; resized(); } }
    public Vector2 pivot { get => pivotF; set => pivotF = value; }
    public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }

    Vector2 size {
      get {
        var p = parent as RectTransform;
        var ps = p == null ? Vector2.zero : p.size;
        return new Vector2(ps.x * (anchorMaxF.x - anchorMinF.x), ps.y * (anchorMaxF.y - anchorMinF.y)) + sizeDeltaF;
      }
    }
    public Rect rect { get { var s = size; return new Rect(-pivotF.x * s.x, -pivotF.y * s.y, s.x, s.y); } }

    void resized() {
      var s = size;
      if (s == lastSize) return;
      lastSize = s;
      if (gameObject.activeInHierarchy) Engine.send(gameObject, "OnRectTransformDimensionsChange");
      foreach (var child in children.OfType<RectTransform>().ToArray()) child.resized();
    }

    /// <summary>
    /// Takes the place of the object's Transform, as adding a RectTransform does.
    /// </summary>
    internal void adopt() {
      var go = gameObjectField;
      var old = go.transform;
      parentField = old.parentField;
      if (parentField != null) parentField.children[parentField.children.IndexOf(old)] = this;
      children.AddRange(old.children);
      foreach (var c in children) c.parentField = this;
      localPosition = old.localPosition; localRotation = old.localRotation; localScale = old.localScale;
      go.components[0] = this;
      old.destroyed = true;
      lastSize = size;
    }
    internal static void adoptNew(GameObject go) => new RectTransform { gameObjectField = go }.adopt();
  }

  [RequireComponent(typeof(RectTransform))]
  public class Canvas : Behaviour {
    void Awake() {
      var rt = (RectTransform) transform;
      if (!(rt.parent is RectTransform)) rt.sizeDelta = new Vector2(Screen.width, Screen.height);
    }
    public bool overrideSorting { get; set; }
    public int sortingLayerID { get; set; }
    public int sortingOrder { get; set; }
  }
}

namespace UnityEngine.UI {
  [RequireComponent(typeof(RectTransform))]
  public abstract class Graphic : UIBehaviour {
    public virtual Color color { get; set; } = Color.white;
    public RectTransform rectTransform => GetComponent<RectTransform>();
    public bool raycastTarget { get; set; } = true;
  }

  public class Image : Graphic {
    float fill = 1;
    public Sprite sprite { get; set; }
    public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
  }

  public class Text : Graphic {
    public string text { get; set; } = "";
  }

  /// <summary>
  /// A text field: the text the player typed, and the hint shown while it is empty.
  /// </summary>
  public class InputField : UIBehaviour {
    public string text { get; set; } = "";
    public Graphic placeholder;
  }

  /// <summary>
  /// A bar whose value stays between 0 and 1.
  /// </summary>
  public class Slider : UIBehaviour {
    float v;
    public float value { get => v; set => v = Mathf.Clamp01(value); }
  }
}

namespace UnityEngine.EventSystems {
  public abstract class UIBehaviour : MonoBehaviour {
    protected virtual void Awake() { }
    protected virtual void OnEnable() { }
    protected virtual void Start() { }
    protected virtual void OnDisable() { }
    protected virtual void OnDestroy() { }
    protected virtual void OnRectTransformDimensionsChange() { }
  }

  public class EventSystem : UIBehaviour { }

  public class BaseEventData {
    public BaseEventData(EventSystem eventSystem) { }
  }

  public class PointerEventData : BaseEventData {
    public enum InputButton { Left, Right, Middle }
    public InputButton button { get; set; }
    public Vector2 position { get; set; }
    public Vector2 delta { get; set; }
    public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
  }

  public interface IEventSystemHandler { }
  public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
  public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
  public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
  public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
  public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

  public static class ExecuteEvents {
    public delegate void EventFunction<in T>(T handler, BaseEventData eventData);
    public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, e) => h.OnPointerDown((PointerEventData) e);
    public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, e) => h.OnPointerUp((PointerEventData) e);
    public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, e) => h.OnPointerClick((PointerEventData) e);
    public static EventFunction<IDragHandler> dragHandler => (h, e) => h.OnDrag((PointerEventData) e);

    /// <summary>
    /// Calls the handler on each active and enabled component of the object that has one.
    /// </summary>
    public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler {
      if (!target || !target.activeInHierarchy || eventData is PointerEventData && covered(target)) return false;
      var handlers = target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
      foreach (var h in handlers) functor(h, eventData);
      return handlers.Length > 0;
    }

    static int sortingOrder(GameObject go) => go.GetComponentInParent<Canvas>()?.sortingOrder ?? 0;

    static bool covered(GameObject target) => Object.FindObjectsOfType<UI.Graphic>().Any(g =>
      g.raycastTarget && g.isActiveAndEnabled && g.transform is RectTransform rt
      && rt.anchorMin == Vector2.zero && rt.anchorMax == Vector2.one && rt.sizeDelta == Vector2.zero
      && sortingOrder(g.gameObject) > sortingOrder(target));
  }
}

namespace UnityEngine.UI {
  public class RawImage : Graphic {
    public Texture texture { get; set; }
  }
}
