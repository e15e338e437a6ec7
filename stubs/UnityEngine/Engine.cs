// Stand-in for the Unity engine's player loop: the host (tests, the Player) drives it with Step.
// Messages are found by reflection, private and internal ones too. One frame is: Start of new
// behaviours, FixedUpdate, the 2D physics step, Update, coroutines, LateUpdate, rendering, then
// the destroys that are due. Time counts the host's steps, never the wall clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

using UnityEngine.SceneManagement;

namespace UnityEngine {
  public static class Engine {
    internal static readonly List<GameObject> gameObjects = new List<GameObject>();
    static readonly List<Coroutine> coroutines = new List<Coroutine>();
    static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
    /// <summary>
    /// Runs at the end of each frame; stand-ins that advance with the frame loop hook in here.
    /// </summary>
    public static event Action onFrameEnd;

    /// <summary>
    /// Forgets every object, coroutine and timer: a fresh engine for the next test.
    /// </summary>
    public static void Reset() {
      foreach (var go in gameObjects.ToArray()) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
      gameObjects.Clear(); coroutines.Clear(); toDestroy.Clear();
      onFrameEnd = null;
      Application.resetLogCallbacks();
      Time.reset();
      Physics2D.reset();
      SceneManager.reset();
    }

    /// <summary>
    /// A template object kept out of the scene, like a prefab asset: it never runs.
    /// </summary>
    public static GameObject NewPrefab(string name) => new GameObject(name, false) { isPrefab = true };

    /// <summary>
    /// Runs one frame of dt seconds.
    /// </summary>
    public static void Step(float dt = 1f / 60) {
      Time.advance(dt);
      runStarts();
      // FixedUpdate runs exactly once per frame here. Unity runs it zero or more times to keep up
      // with the fixed timestep.
      forEachBehaviour("FixedUpdate");
      Physics2D.step(Time.fixedDeltaTime);
      runStarts();
      forEachBehaviour("Update");
      tickCoroutines();
      forEachBehaviour("LateUpdate");
      Camera.renderAll();
      onFrameEnd?.Invoke();
      // Due destroys run after rendering here. Unity finishes them after the update loop and
      // before rendering.
      destroyDue();
      SceneManager.tick();
    }

    /// <summary>
    /// Runs frames of dt seconds until the given time has passed.
    /// </summary>
    public static void Run(float seconds, float dt = 1f / 60) {
      var end = Time.unscaledTime + seconds - dt / 2;
      while (Time.unscaledTime < end) Step(dt);
    }

    static void runStarts() {
      foreach (var mb in liveBehaviours().OfType<MonoBehaviour>().Where(b => !b.started).ToArray()) {
        if (mb.started || !mb.isActiveAndEnabled) continue;
        mb.started = true;
        send(mb, "Start");
      }
    }

    static IEnumerable<Behaviour> liveBehaviours() =>
      gameObjects.ToArray().Where(g => g.activeInHierarchy)
        .SelectMany(g => g.components.ToArray()).OfType<Behaviour>();

    static void forEachBehaviour(string message) {
      foreach (var b in liveBehaviours().ToArray())
        if (b.isActiveAndEnabled && (!(b is MonoBehaviour mb) || mb.started)) send(b, message);
    }

    internal static MethodInfo method(Type t, string name) {
      if (methods.TryGetValue((t, name), out var m)) return m;
      for (var type = t; type != null && m == null; type = type.BaseType)
        m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
          .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition);
      return methods[(t, name)] = m;
    }

    /// <summary>
    /// Sends a message: to every component of a game object, or to one object.
    /// </summary>
    public static object send(Object target, string name, object arg = null) {
      if (target is GameObject go) {
        object last = null;
        foreach (var c in go.components.ToArray()) if (!c.destroyed) last = send(c, name, arg);
        return last;
      }
      var m = method(target.GetType(), name);
      if (m == null) return null;
      try {
        var ps = m.GetParameters();
        var result = m.Invoke(target, ps.Length == 0 ? null : new[] { arg });
        if (result is IEnumerator e && target is MonoBehaviour mb && name != "GetEnumerator")
          return mb.StartCoroutine(e);
        return result;
      }
      catch (TargetInvocationException ex) {
        Debug.LogException(ex.InnerException ?? ex);
        return null;
      }
    }

    internal static Component addComponent(GameObject go, Type t) {
      foreach (RequireComponent req in t.GetCustomAttributes(typeof(RequireComponent), true))
        foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
          if (rt != null && !rt.IsAbstract && !go.GetComponent(rt)) addComponent(go, rt);
      var c = (Component) Activator.CreateInstance(t, true);
      initSerialized(c, 0);
      c.gameObjectField = go;
      if (c is RectTransform rect) rect.adopt(); else go.components.Add(c);
      if (go.activeInHierarchy) awake(c);
      return c;
    }

    static void awake(Component c) {
      if (c.awoken || c.destroyed) return;
      c.awoken = true;
      send(c, "Awake");
      if (c is Behaviour b && b.enabledField && !c.destroyed && c.gameObject.activeInHierarchy) send(c, "OnEnable");
    }

    internal static void activeChanged(GameObject go, bool active) {
      var affected = go.transform.selfAndDescendants()
        .Where(t => t.gameObject.activeSelf && (t == go.transform || t.gameObject.activeInHierarchy == active))
        .Select(t => t.gameObject).ToArray();
      foreach (var g in affected)
        foreach (var c in g.components.ToArray()) {
          if (active) {
            if (!c.awoken) awake(c);
            else if (c is Behaviour b && b.enabledField) send(c, "OnEnable");
          }
          else {
            if (c is Behaviour b && b.enabledField && c.awoken) send(c, "OnDisable");
            if (c is MonoBehaviour mb) stopAllCoroutines(mb);
          }
        }
    }

    internal static void destroy(Object obj, float t) {
      if (ReferenceEquals(obj, null)) return;
      toDestroy.Add((obj, Time.time + t));
    }

    static void destroyDue() {
      var due = toDestroy.Where(d => d.at <= Time.time).ToArray();
      toDestroy.RemoveAll(d => d.at <= Time.time);
      foreach (var d in due) destroyNow(d.obj);
    }

    internal static void destroyNow(Object obj) {
      if (ReferenceEquals(obj, null) || obj.destroyed) return;
      switch (obj) {
        case GameObject go: {
          var all = go.transform.selfAndDescendants().Select(t => t.gameObject).ToArray();
          foreach (var g in all)
            foreach (var c in g.components.ToArray())
              if (c is Behaviour b && b.enabledField && c.awoken && g.activeInHierarchy) send(c, "OnDisable");
          foreach (var g in all.Reverse()) {
            foreach (var c in g.components.ToArray()) {
              if (c.awoken) send(c, "OnDestroy");
              if (c is MonoBehaviour mb) stopAllCoroutines(mb);
              c.destroyed = true;
            }
            g.destroyed = true;
            gameObjects.Remove(g);
          }
          go.transform.parentField?.children.Remove(go.transform);
          break;
        }
        case Transform _:
          destroyNow(((Transform) obj).gameObject);
          break;
        case Component c: {
          if (c is Behaviour b && b.enabledField && c.awoken && c.gameObject.activeInHierarchy) send(c, "OnDisable");
          if (c.awoken) send(c, "OnDestroy");
          if (c is MonoBehaviour mb) stopAllCoroutines(mb);
          c.destroyed = true;
          c.gameObject.components.Remove(c);
          break;
        }
        default:
          send(obj, "OnDestroy");
          obj.destroyed = true;
          break;
      }
    }

    // ---- coroutines ----

    internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine) {
      var co = new Coroutine(owner, routine);
      coroutines.Add(co);
      advance(co);
      return co;
    }

    internal static void stopAllCoroutines(MonoBehaviour owner) {
      foreach (var co in coroutines.Where(c => ReferenceEquals(c.owner, owner))) co.done = true;
    }

    static void tickCoroutines() {
      foreach (var co in coroutines.ToArray())
        if (!co.done && (co.waiting == null || !co.waiting())) advance(co);
      coroutines.RemoveAll(c => c.done);
    }

    static void advance(Coroutine co) {
      while (!co.done) {
        var top = co.stack.Peek();
        bool moved;
        try { moved = top.MoveNext(); }
        catch (Exception e) { co.done = true; Debug.LogException(e); return; }
        if (co.done) return;
        if (!moved) {
          co.stack.Pop();
          if (co.stack.Count == 0) { co.done = true; return; }
          continue;
        }
        var frame = Time.frameCount;
        switch (top.Current) {
          case WaitForSeconds w: { var until = Time.time + w.seconds; co.waiting = () => Time.time < until; break; }
          case WaitForSecondsRealtime w: { var until = Time.realtimeSinceStartup + w.waitTime; co.waiting = () => Time.realtimeSinceStartup < until; break; }
          case CustomYieldInstruction c: co.waiting = () => c.keepWaiting; break;
          case AsyncOperation op: co.waiting = () => !op.isDone; break;
          case Coroutine other: co.waiting = () => !other.done; break;
          case IEnumerator nested: co.stack.Push(nested); continue;
          default: co.waiting = () => Time.frameCount == frame; break;
        }
        return;
      }
    }

    // ---- instantiate ----

    internal static Object instantiate(Object original, Transform parent, bool worldPositionStays = false,
      Action<GameObject> beforeAwake = null) {
      switch (original) {
        case GameObject go: return cloneHierarchy(go, parent, worldPositionStays, beforeAwake);
        case Component c: {
          cloneHierarchy(c.gameObject, parent, worldPositionStays, beforeAwake, out var map);
          return (Object) map[c];
        }
        default: {
          var copy = (Object) copyObject(original, new Dictionary<object, object>(), 0, all: true);
          copy.name = original.name + "(Clone)";
          return copy;
        }
      }
    }

    static GameObject cloneHierarchy(GameObject go, Transform parent, bool worldPositionStays,
      Action<GameObject> beforeAwake) => cloneHierarchy(go, parent, worldPositionStays, beforeAwake, out _);

    static GameObject cloneHierarchy(GameObject go, Transform parent, bool worldPositionStays,
      Action<GameObject> beforeAwake, out Dictionary<object, object> map) {
      map = new Dictionary<object, object>();
      var root = cloneObjects(go, map);
      root.name = go.name + "(Clone)";
      foreach (var pair in map.ToArray())
        if (pair.Key is Component from) copyFields(from, (Component) pair.Value, map);
      if (parent != null) root.transform.SetParent(parent, worldPositionStays);
      beforeAwake?.Invoke(root);
      foreach (var tr in root.transform.selfAndDescendants().ToArray()) gameObjects.Add(tr.gameObject);
      if (root.activeInHierarchy)
        foreach (var tr in root.transform.selfAndDescendants().ToArray())
          if (tr.gameObject.activeInHierarchy)
            foreach (var c in tr.gameObject.components.ToArray()) awake(c);
      return root;
    }

    static GameObject cloneObjects(GameObject go, Dictionary<object, object> map) {
      var clone = new GameObject(go.name, false) {
        layer = go.layer, tag = go.tag, activeSelfField = go.activeSelf
      };
      if (go.transform is RectTransform) RectTransform.adoptNew(clone);
      map[go] = clone;
      map[go.transform] = clone.transform;
      foreach (var c in go.components.Skip(1)) {
        var cc = (Component) Activator.CreateInstance(c.GetType(), true);
        cc.gameObjectField = clone;
        clone.components.Add(cc);
        map[c] = cc;
      }
      foreach (var child in go.transform.children) {
        var cc = cloneObjects(child.gameObject, map);
        cc.transform.parentField = clone.transform;
        clone.transform.children.Add(cc.transform);
      }
      return clone;
    }

    static readonly Assembly engineAssembly = typeof(Engine).Assembly;

    static IEnumerable<FieldInfo> fieldsOf(Type t, Type stopAt) {
      for (var type = t; type != null && type != stopAt && type != typeof(object); type = type.BaseType)
        foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          yield return f;
    }

    /// <summary>
    /// What Unity serializes: public or [SerializeField] fields, never [NonSerialized];
    /// all data fields of the engine's own types.
    /// </summary>
    static bool serialized(FieldInfo f, bool all) {
      if (f.IsNotSerialized || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
      if (all || f.DeclaringType.Assembly == engineAssembly) return true;
      return !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && serializableType(f.FieldType);
    }

    static bool serializableType(Type t) {
      if (t.IsArray) return serializableType(t.GetElementType());
      if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return serializableType(t.GetGenericArguments()[0]);
      if (t.IsInterface || t.IsAbstract && !typeof(Object).IsAssignableFrom(t)) return false;
      // Dictionaries and nested lists or arrays pass this check. Unity serializes neither.
      // Dictionary types carry [Serializable], so their fields count as serialized and get copied.
      return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsSerializable;
    }

    /// <summary>
    /// As Unity's serializer does for a new component: serialized fields that are null
    /// get an empty array, list or string, or a new instance of their serializable class.
    /// </summary>
    internal static void initSerialized(object obj, int depth) {
      if (depth > 7) return;
      foreach (var f in fieldsOf(obj.GetType(), obj is Object ? typeof(MonoBehaviour) : typeof(object))) {
        if (f.DeclaringType.Assembly == engineAssembly || !serialized(f, false) || f.GetValue(obj) != null) continue;
        var t = f.FieldType;
        object value = null;
        if (t == typeof(string)) value = "";
        else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
        else if (typeof(Object).IsAssignableFrom(t) || t.IsValueType) continue;
        else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
        else if (t.IsClass && !t.IsAbstract && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) {
          value = Activator.CreateInstance(t, true);
          initSerialized(value, depth + 1);
        }
        if (value != null) f.SetValue(obj, value);
      }
    }

    static void copyFields(object from, object to, Dictionary<object, object> map, int depth = 0, bool all = false) {
      var stopAt = from is Object ? (from is Behaviour ? typeof(Behaviour) : typeof(Component)) : typeof(object);
      if (from is MonoBehaviour) stopAt = typeof(MonoBehaviour);
      foreach (var f in fieldsOf(from.GetType(), stopAt))
        if (serialized(f, all)) f.SetValue(to, copyValue(f.GetValue(from), map, depth));
      if (from is Behaviour fb) ((Behaviour) to).enabledField = fb.enabledField;
      if (from is Transform ft) {
        var tt = (Transform) to;
        tt.localPosition = ft.localPosition; tt.localRotation = ft.localRotation; tt.localScale = ft.localScale;
      }
    }

    static object copyValue(object value, Dictionary<object, object> map, int depth) {
      switch (value) {
        // A null field stays null in the copy. Unity's serialize-and-load round trip would give a
        // serializable class field a new instance.
        case null: return null;
        case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
        case string _: return value;
        case Array a: {
          var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
          for (var i = 0; i < a.Length; i++) copy.SetValue(copyValue(a.GetValue(i), map, depth + 1), i);
          return copy;
        }
      }
      var t = value.GetType();
      if (t.IsPrimitive || t.IsEnum || depth > 10) return value;
      if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
        var list = (IList) Activator.CreateInstance(t);
        foreach (var e in (IList) value) list.Add(copyValue(e, map, depth + 1));
        return list;
      }
      // Copies the runtime type with all its fields. Unity's serializer uses the field's declared
      // type and drops the fields of a derived class.
      return copyObject(value, map, depth + 1, all: false);
    }

    static object copyObject(object value, Dictionary<object, object> map, int depth, bool all) {
      var t = value.GetType();
      object copy;
      if (t.IsValueType) copy = value;
      else {
        try { copy = Activator.CreateInstance(t, true); }
        catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
      }
      copyFields(value, copy, map, depth, all);
      return copy;
    }
  }

  public class YieldInstruction { }

  public sealed class Coroutine : YieldInstruction {
    internal readonly MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal Func<bool> waiting;
    internal bool done;
    internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
  }

  public sealed class WaitForSeconds : YieldInstruction {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  public abstract class CustomYieldInstruction : IEnumerator {
    public abstract bool keepWaiting { get; }
    public object Current => null;
    public bool MoveNext() => keepWaiting;
    public void Reset() { }
  }

  public class WaitForSecondsRealtime : CustomYieldInstruction {
    public float waitTime { get; set; }
    float until = -1;
    public WaitForSecondsRealtime(float time) { waitTime = time; }
    public override bool keepWaiting {
      get {
        if (until < 0) until = Time.realtimeSinceStartup + waitTime;
        if (Time.realtimeSinceStartup < until) return true;
        until = -1;
        return false;
      }
    }
  }

  public class WaitWhile : CustomYieldInstruction {
    readonly Func<bool> predicate;
    public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
    public override bool keepWaiting => predicate();
  }

  public class AsyncOperation : YieldInstruction {
    public bool isDone { get; internal set; }
    public float progress { get; internal set; }
    internal void finish() { progress = 1; isDone = true; }
  }
}
