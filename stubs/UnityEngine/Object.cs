// Stand-in for the Unity engine: objects, game objects, components and transforms.
// Plain and deterministic; lifecycle messages are delivered by Engine (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine.SceneManagement;

namespace UnityEngine {
  public class Object {
    static int nextId;
    readonly int id = ++nextId;
    internal bool destroyed;
    public string name { get; set; }

    public int GetInstanceID() => id;
    public override string ToString() => $"{name} ({GetType().Name})";

    static bool isNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
    public static implicit operator bool(Object o) => !isNull(o);
    public static bool operator ==(Object a, Object b) {
      var an = isNull(a); var bn = isNull(b);
      if (an || bn) return an && bn;
      return ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object other) =>
      other is Object o ? this == o : other == null && isNull(this);
    public override int GetHashCode() => id;

    public static void Destroy(Object obj, float t = 0) => Engine.destroy(obj, t);
    public static void DontDestroyOnLoad(Object obj) {
      var go = obj as GameObject ?? (obj as Component)?.gameObject;
      // This stub moves the root of the object's hierarchy into the persistent scene, even for a
      // child; Unity applies DontDestroyOnLoad only to root objects and warns for others.
      if (go) go.transform.root.gameObject.scene = Scene.dontDestroyOnLoad;
    }

    public static T Instantiate<T>(T original) where T : Object => (T) Engine.instantiate(original, null);
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
      (T) Engine.instantiate(original, parent, worldPositionStays);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
      Instantiate(original, position, rotation, null);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
      var clone = Engine.instantiate(original, parent, true, o => {
        o.transform.position = position;
        o.transform.rotation = rotation;
      });
      return (T) clone;
    }

    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
    public static Object[] FindObjectsOfType(Type t) =>
      typeof(GameObject).IsAssignableFrom(t)
        ? Engine.gameObjects.Where(g => g.activeInHierarchy).Cast<Object>().ToArray()
        : Engine.gameObjects.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components)
            .Where(c => t.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled))
            .Cast<Object>().ToArray();
  }

  public class ScriptableObject : Object {
    public static T CreateInstance<T>() where T : ScriptableObject => (T) CreateInstance(typeof(T));
    public static ScriptableObject CreateInstance(Type t) {
      var so = (ScriptableObject) Activator.CreateInstance(t, true);
      Engine.initSerialized(so, 0);
      so.name = "";
      Engine.send(so, "Awake");
      Engine.send(so, "OnEnable");
      return so;
    }
  }

  public sealed class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();
    internal bool activeSelfField = true;
    internal Scene sceneField;
    internal bool isPrefab;
    string tagField = "Untagged";

    public GameObject() : this("New Game Object") { }
    public GameObject(string name, params Type[] components) : this(name, true) {
      foreach (var c in components) AddComponent(c);
    }
    internal GameObject(string name, bool register) {
      this.name = name;
      components.Add(new Transform { gameObjectField = this });
      sceneField = SceneManager.activeSceneForNewObjects;
      if (register) Engine.gameObjects.Add(this);
    }

    public Transform transform => (Transform) components[0];
    public GameObject gameObject => this;
    public int layer { get; set; }
    /// <summary>
    /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is not
    /// defined in the project.
    /// </summary>
    public string tag { get => tagField; set => tagField = value; }
    public bool CompareTag(string tag) => tagField == tag;
    public bool activeSelf => activeSelfField;
    public bool activeInHierarchy =>
      !destroyed && activeSelfField && (transform.parent == null ? !isPrefab : transform.parent.gameObject.activeInHierarchy);
    public Scene scene { get => transform.root == transform ? sceneField : transform.root.gameObject.scene; internal set => sceneField = value; }

    public void SetActive(bool value) {
      if (activeSelfField == value) return;
      var before = activeInHierarchy;
      activeSelfField = value;
      var after = activeInHierarchy;
      if (before != after) Engine.activeChanged(this, after);
    }

    public T AddComponent<T>() where T : Component => (T) AddComponent(typeof(T));
    public Component AddComponent(Type t) => Engine.addComponent(this, t);

    public T GetComponent<T>() => (T) (object) GetComponent(typeof(T));
    public Component GetComponent(Type t) => components.FirstOrDefault(t.IsInstanceOfType);
    public T[] GetComponents<T>() => components.Where(c => c is T).Cast<T>().ToArray();
    public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
      GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
    public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) =>
      transform.selfAndDescendants()
        .Where(tr => includeInactive || tr.gameObject.activeInHierarchy)
        .SelectMany(tr => tr.gameObject.components.Where(t.IsInstanceOfType)).ToArray();
    public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
    public T[] GetComponentsInParent<T>(bool includeInactive = false) {
      var res = new List<T>();
      for (var tr = transform; tr != null; tr = tr.parent)
        if (includeInactive || tr.gameObject.activeInHierarchy) res.AddRange(tr.gameObject.GetComponents<T>());
      return res.ToArray();
    }

    /// <summary>
    /// Only the object's own name is compared in this stub, so a path with slashes never matches;
    /// Unity also accepts a hierarchy path.
    /// </summary>
    public static GameObject Find(string name) =>
      Engine.gameObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
  }

  public class Component : Object {
    internal GameObject gameObjectField;
    internal bool awoken;
    public GameObject gameObject => gameObjectField;
    public Transform transform => gameObjectField.transform;
    public new string name { get => gameObjectField.name; set => gameObjectField.name = value; }
    public bool CompareTag(string tag) => gameObjectField.CompareTag(tag);
    public override string ToString() => $"{name} ({GetType().FullName})";

    public T GetComponent<T>() => gameObjectField.GetComponent<T>();
    public Component GetComponent(Type t) => gameObjectField.GetComponent(t);
    public T GetComponentInChildren<T>(bool includeInactive = false) => gameObjectField.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObjectField.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>() => gameObjectField.GetComponentInParent<T>();
  }

  public class Behaviour : Component {
    internal bool enabledField = true;
    public bool enabled {
      get => enabledField;
      set {
        if (enabledField == value) return;
        enabledField = value;
        if (awoken && gameObjectField.activeInHierarchy) Engine.send(this, value ? "OnEnable" : "OnDisable");
      }
    }
    public bool isActiveAndEnabled => enabledField && gameObjectField && gameObjectField.activeInHierarchy;
  }

  public class MonoBehaviour : Behaviour {
    internal bool started;

    public Coroutine StartCoroutine(IEnumerator routine) => Engine.startCoroutine(this, routine);
    /// <summary>
    /// Sending the message starts the coroutine the method returns.
    /// </summary>
    public Coroutine StartCoroutine(string methodName) => Engine.send(this, methodName) as Coroutine;
    public void StopAllCoroutines() => Engine.stopAllCoroutines(this);
  }

  public enum Space { World, Self }

  public partial class Transform : Component, IEnumerable {
    internal Transform parentField;
    internal readonly List<Transform> children = new List<Transform>();
    Vector3 localPositionField = Vector3.zero;
    Quaternion localRotationField = Quaternion.identity;
    Vector3 localScaleField = Vector3.one;

    public Vector3 localPosition { get => localPositionField; set => localPositionField = value; }
    public Quaternion localRotation { get => localRotationField; set => localRotationField = value; }
    public Vector3 localScale { get => localScaleField; set => localScaleField = value; }

    public Transform parent {
      get => parentField;
      set => SetParent(value, true);
    }
    public Transform root => parentField == null ? this : parentField.root;
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    internal IEnumerable<Transform> selfAndDescendants() {
      yield return this;
      foreach (var c in children.ToList())
        foreach (var d in c.selfAndDescendants()) yield return d;
    }

    public void SetParent(Transform p) => SetParent(p, true);
    public void SetParent(Transform p, bool worldPositionStays) {
      var wasActive = gameObjectField.activeInHierarchy;
      Vector3 pos = position, scale = lossyScale;
      var rot = rotation;
      parentField?.children.Remove(this);
      parentField = p;
      p?.children.Add(this);
      if (worldPositionStays) {
        position = pos;
        rotation = rot;
        var ps = p == null ? Vector3.one : p.lossyScale;
        localScale = new Vector3(div(scale.x, ps.x), div(scale.y, ps.y), div(scale.z, ps.z));
      }
      var isActive = gameObjectField.activeInHierarchy;
      if (wasActive != isActive) Engine.activeChanged(gameObjectField, isActive);
    }
    static float div(float a, float b) => b == 0 ? a : a / b;

    public Vector3 lossyScale {
      get {
        var s = localScaleField;
        return parentField == null ? s : Vector3.Scale(parentField.lossyScale, s);
      }
    }
    public Quaternion rotation {
      get => parentField == null ? localRotationField : parentField.rotation * localRotationField;
      set => localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
    }
    public Vector3 position {
      get => parentField == null ? localPositionField : parentField.TransformPoint(localPositionField);
      set => localPosition = parentField == null ? value : parentField.InverseTransformPoint(value);
    }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
    public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
    public Vector3 forward => rotation * Vector3.forward;

    public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
    public Vector3 InverseTransformPoint(Vector3 p) {
      var local = Quaternion.Inverse(rotation) * (p - position);
      var s = lossyScale;
      return new Vector3(div(local.x, s.x), div(local.y, s.y), div(local.z, s.z));
    }
    public void Rotate(Vector3 euler, Space relativeTo = Space.Self) {
      var q = Quaternion.Euler(euler);
      if (relativeTo == Space.Self) localRotation = localRotation * q;
      else rotation = q * rotation;
    }
    public void LookAt(Vector3 worldPosition) =>
      rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
  }
}
