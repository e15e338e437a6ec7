// Stand-in for Unity's 2D physics, without dynamics: forces change a body's velocity and it moves
// by that velocity each step (no gravity, no collision response); colliders' bounds give trigger
// and collision enter/stay/exit messages once per step, and IsTouchingLayers and Raycast read the
// same bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public enum RigidbodyType2D { Dynamic, Kinematic, Static }
  public enum ForceMode2D { Force, Impulse }

  public class Rigidbody2D : Component {
    public Vector2 velocity { get; set; }
    public float angularVelocity { get; set; }
    public float mass { get; set; } = 1;
    public float inertia { get; set; } = 1;
    public RigidbodyType2D bodyType { get; set; }
    public Vector2 position { get => transform.position; set => transform.position = value; }
    public float rotation { get => transform.eulerAngles.z; set => transform.eulerAngles = new Vector3(0, 0, value); }
    internal Vector2 force;
    internal float torque;

    /// <summary>
    /// Force is applied over the next step; Impulse changes the velocity at once.
    /// </summary>
    public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force) {
      if (bodyType != RigidbodyType2D.Dynamic) return;
      if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f;
    }
    public void AddTorque(float t, ForceMode2D mode = ForceMode2D.Force) {
      if (bodyType != RigidbodyType2D.Dynamic) return;
      if (mode == ForceMode2D.Impulse) angularVelocity += t / inertia * Mathf.Rad2Deg; else torque += t;
    }
    public bool IsTouchingLayers(int layerMask = ~0) =>
      Physics2D.contacts.Any(c => c.a.attachedRigidbody == this && (layerMask & 1 << c.b.gameObject.layer) != 0
                               || c.b.attachedRigidbody == this && (layerMask & 1 << c.a.gameObject.layer) != 0);
    public bool IsTouching(Collider2D other) =>
      Physics2D.contacts.Any(c => c.a.attachedRigidbody == this && c.b == other || c.b.attachedRigidbody == this && c.a == other);
    /// <summary>
    /// Changes the velocity only: no torque without dynamics.
    /// </summary>
    public void AddForceAtPosition(Vector2 f, Vector2 position, ForceMode2D mode = ForceMode2D.Force) => AddForce(f, mode);
  }

  public abstract class Collider2D : Behaviour {
    public bool isTrigger { get; set; }
    public Vector2 offset { get; set; }
    public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
    protected abstract Vector2 localSize { get; }
    /// <summary>
    /// These bounds are axis-aligned and their size ignores rotation, so a rotated box overlaps,
    /// raycasts and hits OverlapPoint as if unrotated; Unity uses the rotated shape.
    /// </summary>
    public Bounds bounds {
      get {
        var s = transform.lossyScale;
        return new Bounds(transform.TransformPoint(offset),
          new Vector3(Math.Abs(localSize.x * s.x), Math.Abs(localSize.y * s.y), 0));
      }
    }
    public bool IsTouchingLayers(int layerMask = ~0) =>
      Physics2D.contacts.Any(c => c.a == this && (layerMask & 1 << c.b.gameObject.layer) != 0
                               || c.b == this && (layerMask & 1 << c.a.gameObject.layer) != 0);
    public bool IsTouching(Collider2D other) => Physics2D.contacts.Any(c => c.a == this && c.b == other || c.b == this && c.a == other);
    public bool OverlapPoint(Vector2 p) => bounds.Contains(new Vector3(p.x, p.y, bounds.center.z));
  }

  public class BoxCollider2D : Collider2D {
    public Vector2 size { get; set; } = Vector2.one;
    protected override Vector2 localSize => size;
  }

  public class Collision2D {
    public Collider2D collider { get; internal set; }
    public Rigidbody2D rigidbody => collider.attachedRigidbody;
    public Transform transform => gameObject.transform;
    public GameObject gameObject => rigidbody ? rigidbody.gameObject : collider.gameObject;
  }

  public struct RaycastHit2D {
    public Collider2D collider { get; internal set; }
    public Vector2 point { get; internal set; }
    public Vector2 normal { get; internal set; }
    public float distance { get; internal set; }
    public float fraction { get; internal set; }
    public Transform transform => collider ? collider.transform : null;
    public Rigidbody2D rigidbody => collider ? collider.attachedRigidbody : null;
    public static implicit operator bool(RaycastHit2D hit) => hit.collider;
  }

  public static class Physics2D {
    public const int DefaultRaycastLayers = ~4;
    internal static readonly HashSet<(Collider2D a, Collider2D b)> contacts = new HashSet<(Collider2D, Collider2D)>();
    static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();

    internal static void reset() { contacts.Clear(); ignored.Clear(); }

    public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true) {
      if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); }
      else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
    }

    static Collider2D[] liveColliders() =>
      Engine.gameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components)
        .OfType<Collider2D>().Where(c => c.enabled).ToArray();

    internal static void step(float dt) {
      foreach (var body in Engine.gameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Rigidbody2D>()) {
        body.velocity += body.force / body.mass * dt;
        body.angularVelocity += body.torque / body.inertia * Mathf.Rad2Deg * dt;
        body.force = Vector2.zero;
        body.torque = 0;
        if (body.bodyType != RigidbodyType2D.Static) body.position += body.velocity * dt;
      }

      var colliders = liveColliders();
      var now = new HashSet<(Collider2D, Collider2D)>();
      for (var i = 0; i < colliders.Length; i++)
        for (var j = i + 1; j < colliders.Length; j++) {
          Collider2D a = colliders[i], b = colliders[j];
          var ra = a.attachedRigidbody; var rb = b.attachedRigidbody;
          // Body types are not checked, so two Kinematic bodies, or a Kinematic and a Static one,
          // report collisions here; Unity sends collision messages for such pairs only with full
          // kinematic contacts enabled.
          if (!ra && !rb || ra && ra == rb || ignored.Contains((a, b))) continue;
          if (a.bounds.Intersects(b.bounds)) now.Add((a, b));
        }

      var entered = now.Where(p => !contacts.Contains(p)).ToArray();
      var stayed = now.Where(p => contacts.Contains(p)).ToArray();
      var exited = contacts.Where(p => !now.Contains(p)).ToArray();
      contacts.Clear();
      contacts.UnionWith(now);
      foreach (var p in entered) report(p, "Enter");
      foreach (var p in stayed) report(p, "Stay");
      foreach (var p in exited) report(p, "Exit");
    }

    static void report((Collider2D a, Collider2D b) pair, string phase) {
      var (a, b) = pair;
      if (a.isTrigger || b.isTrigger) {
        deliver(a, "OnTrigger" + phase + "2D", b);
        deliver(b, "OnTrigger" + phase + "2D", a);
      }
      else {
        deliver(a, "OnCollision" + phase + "2D", collision(b));
        deliver(b, "OnCollision" + phase + "2D", collision(a));
      }
    }

    static Collision2D collision(Collider2D other) => new Collision2D { collider = other };

    /// <summary>
    /// To the collider's object, and to its body's object where that is another one.
    /// </summary>
    static void deliver(Collider2D to, string message, object arg) {
      if (!to) return;
      Engine.send(to.gameObject, message, arg);
      var body = to.attachedRigidbody;
      if (body && body.gameObject != to.gameObject) Engine.send(body.gameObject, message, arg);
    }

    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity,
      int layerMask = DefaultRaycastLayers) {
      var dir = direction.normalized;
      var best = new RaycastHit2D();
      var bestT = distance;
      foreach (var c in liveColliders()) {
        if ((layerMask & 1 << c.gameObject.layer) == 0) continue;
        var b = c.bounds;
        float tMin = 0, tMax = bestT;
        var normal = Vector2.zero;
        var hit = true;
        for (var axis = 0; axis < 2 && hit; axis++) {
          float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? dir.x : dir.y;
          float lo = axis == 0 ? b.min.x : b.min.y, hi = axis == 0 ? b.max.x : b.max.y;
          if (Math.Abs(d) < 1e-8f) { if (o < lo || o > hi) hit = false; continue; }
          var t1 = (lo - o) / d; var t2 = (hi - o) / d;
          var n = axis == 0 ? new Vector2(-Math.Sign(d), 0) : new Vector2(0, -Math.Sign(d));
          if (t1 > t2) (t1, t2) = (t2, t1);
          if (t1 > tMin) { tMin = t1; normal = n; }
          tMax = Math.Min(tMax, t2);
          if (tMin > tMax) hit = false;
        }
        if (hit && tMin <= bestT && (!best.collider || tMin < bestT)) {
          bestT = tMin;
          best = new RaycastHit2D {
            collider = c, point = origin + dir * tMin, normal = normal, distance = tMin,
            fraction = float.IsInfinity(distance) ? 0 : tMin / distance
          };
        }
      }
      return best;
    }
  }
}
