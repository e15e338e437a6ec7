// Stand-in for Unity's particle systems, nothing drawn: particles are points with a velocity and a
// lifetime, moved at the end of each frame (world space). While playing, a system emits
// emissionRate particles a second from its position. The trigger module's colliders (2D) sort the
// particles into inside/outside/enter/exit; an action of Kill removes them, and Callback sends
// OnParticleTrigger, where GetTriggerParticles and SetTriggerParticles read and write them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public enum ParticleSystemTriggerEventType { Inside, Outside, Enter, Exit }
  public enum ParticleSystemOverlapAction { Ignore, Kill, Callback }

  public class ParticleSystem : Component {
    public struct Particle {
      public Vector3 position { get; set; }
      public Vector3 velocity { get; set; }
      public Color32 startColor { get; set; }
      public float startLifetime { get; set; }
      public float remainingLifetime { get; set; }
    }

    public struct EmitParams {
      public Vector3 position { get; set; }
      public Vector3 velocity { get; set; }
      public float startLifetime { get; set; }
    }

    public class TriggerModule {
      internal readonly List<Component> colliders = new List<Component>();
      public bool enabled { get; set; } = true;
      public ParticleSystemOverlapAction inside { get; set; }
      public ParticleSystemOverlapAction outside { get; set; }
      public ParticleSystemOverlapAction enter { get; set; }
      public ParticleSystemOverlapAction exit { get; set; }
      public void SetCollider(int index, Component collider) {
        while (colliders.Count <= index) colliders.Add(null);
        colliders[index] = collider;
      }
      internal ParticleSystemOverlapAction action(ParticleSystemTriggerEventType t) =>
        t == ParticleSystemTriggerEventType.Inside ? inside : t == ParticleSystemTriggerEventType.Outside ? outside
        : t == ParticleSystemTriggerEventType.Enter ? enter : exit;
    }

    readonly List<Particle> particles = new List<Particle>();
    readonly List<bool> wasInside = new List<bool>();
    readonly Dictionary<ParticleSystemTriggerEventType, List<int>> byEvent = new Dictionary<ParticleSystemTriggerEventType, List<int>>();
    public TriggerModule trigger { get; } = new TriggerModule();
    public float emissionRate { get; set; } = 10;
    public float startLifetime { get; set; } = 5;
    public Vector3 startVelocity { get; set; }
    public bool isPlaying { get; private set; }
    public int particleCount => particles.Count;
    float toEmit;

    public void Play() => isPlaying = true;
    /// <summary>
    /// withChildren is ignored in this stub, unlike Unity, which also plays child particle systems
    /// when it is true.
    /// </summary>
    public void Play(bool withChildren) => Play();
    public void Emit(int count) =>
      Emit(new EmitParams { position = transform.position, velocity = startVelocity, startLifetime = startLifetime }, count);
    public void Emit(EmitParams p, int count) {
      for (var i = 0; i < count; i++) {
        particles.Add(new Particle {
          position = p.position, velocity = p.velocity, startColor = Color.white,
          startLifetime = p.startLifetime, remainingLifetime = p.startLifetime
        });
        wasInside.Add(false);
      }
    }
    public int GetParticles(Particle[] into) {
      var n = System.Math.Min(into.Length, particles.Count);
      particles.CopyTo(0, into, 0, n);
      return n;
    }

    public int GetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> into) {
      into.Clear();
      if (byEvent.TryGetValue(type, out var idx)) into.AddRange(idx.Select(i => particles[i]));
      return into.Count;
    }
    public void SetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> from) {
      if (!byEvent.TryGetValue(type, out var idx)) return;
      for (var i = 0; i < idx.Count && i < from.Count; i++) particles[idx[i]] = from[i];
    }

    void Awake() => Engine.onFrameEnd += simulate;
    void OnDestroy() => Engine.onFrameEnd -= simulate;

    void simulate() {
      if (destroyed || !gameObject.activeInHierarchy) return;
      var dt = Time.deltaTime;
      for (var i = particles.Count - 1; i >= 0; i--) {
        var p = particles[i];
        p.remainingLifetime -= dt;
        if (p.remainingLifetime <= 0) { particles.RemoveAt(i); wasInside.RemoveAt(i); continue; }
        p.position += p.velocity * dt;
        particles[i] = p;
      }
      if (isPlaying) {
        toEmit += emissionRate * dt;
        Emit((int) toEmit);
        toEmit -= (int) toEmit;
      }
      runTriggers();
    }

    void runTriggers() {
      byEvent.Clear();
      if (!trigger.enabled) return;
      var cols = trigger.colliders.OfType<Collider2D>().Where(c => c && c.isActiveAndEnabled).ToArray();
      if (cols.Length == 0) return;
      var kill = new HashSet<int>();
      for (var i = 0; i < particles.Count; i++) {
        var now = cols.Any(c => c.OverlapPoint(particles[i].position));
        var types = new List<ParticleSystemTriggerEventType> {
          now ? ParticleSystemTriggerEventType.Inside : ParticleSystemTriggerEventType.Outside
        };
        if (now && !wasInside[i]) types.Add(ParticleSystemTriggerEventType.Enter);
        if (!now && wasInside[i]) types.Add(ParticleSystemTriggerEventType.Exit);
        wasInside[i] = now;
        foreach (var t in types) {
          var act = trigger.action(t);
          if (act == ParticleSystemOverlapAction.Kill) kill.Add(i);
          else if (act == ParticleSystemOverlapAction.Callback) {
            if (!byEvent.TryGetValue(t, out var list)) byEvent[t] = list = new List<int>();
            list.Add(i);
          }
        }
      }
      if (byEvent.Count > 0) Engine.send(gameObject, "OnParticleTrigger");
      byEvent.Clear();
      foreach (var i in kill.OrderByDescending(i => i)) { particles.RemoveAt(i); wasInside.RemoveAt(i); }
    }
  }
}
