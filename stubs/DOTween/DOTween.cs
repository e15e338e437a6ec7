// Stand-in for DOTween (tweening): tweens advance with the frame loop, from the Update of a hidden
// "[DOTween]" object made with the first tween (made again after the engine is reset). A tween
// waits out its delay, takes its start value when it first runs, eases, loops (restart or yoyo),
// calls OnStart and OnComplete, and is killed on completion unless auto-kill is off.
// From() jumps to the given value at once and tweens back to where the target was. A sequence
// plays its appended tweens and callbacks one after another. DOTweenAnimation builds its tween at
// Start from its inspector fields and plays it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using V = System.Numerics.Vector4;

namespace DG.Tweening {
  public enum Ease { Linear, OutQuad, InBack, OutBounce }
  public enum LoopType { Restart, Yoyo }
  public enum RotateMode { Fast, FastBeyond360 }
  public delegate void TweenCallback();

  public abstract class Tween {
    internal float duration, delay, delayPassed, position;
    internal int loops = 1;
    internal LoopType loopType;
    internal Ease ease = Ease.OutQuad;
    internal bool autoKill = true, playing = true, complete, active = true, startedUp, relative, inSequence;
    internal TweenCallback onStart, onComplete;

    internal float fullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

    internal void advance(float dt) {
      if (!active || !playing || complete) return;
      if (delayPassed < delay) {
        delayPassed += dt;
        if (delayPassed < delay) return;
        dt = delayPassed - delay;
        delayPassed = delay;
      }
      goTo(position + dt);
    }

    internal void goTo(float to) {
      if (!startedUp) { startedUp = true; startup(); onStart?.Invoke(); }
      position = Math.Min(to, fullDuration);
      var loop = duration <= 0 ? loops - 1 : Math.Min((int) (position / duration), loops < 0 ? int.MaxValue : loops - 1);
      var t = duration <= 0 ? 1 : Mathf.Clamp01((position - loop * duration) / duration);
      render(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - t : t);
      if (position >= fullDuration && !complete) {
        complete = true;
        onComplete?.Invoke();
        if (autoKill && !inSequence) Kill();
      }
    }

    internal virtual void rewind() {
      position = delayPassed = 0;
      complete = false;
      if (startedUp) render(0);
    }

    protected abstract void startup();
    /// <summary>
    /// Shows the tween at t, 0..1 of one loop.
    /// </summary>
    protected abstract void render(float t);

    public void Kill() {
      active = false;
      DOTween.tweens.Remove(this);
    }

    internal static float eased(Ease ease, float t) {
      const float s = 1.70158f;
      switch (ease) {
        case Ease.Linear: return t;
        case Ease.InBack: return t * t * ((s + 1) * t - s);
        case Ease.OutBounce:
          if (t < 1 / 2.75f) return 7.5625f * t * t;
          if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
          if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
          t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
        default: return 1 - (1 - t) * (1 - t);
      }
    }
  }

  /// <summary>
  /// Tweens one value (up to four numbers) of a target between a start and an end.
  /// </summary>
  public class Tweener : Tween {
    readonly Func<V> get;
    readonly Action<V> set;
    V start, end;
    bool isFrom;
    /// <summary>
    /// Set for shakes: the offset from the start at t, instead of easing to the end.
    /// </summary>
    internal Func<float, V> offsetAt;

    internal Tweener(Func<V> get, Action<V> set, V end, float duration) {
      this.get = get; this.set = set; this.end = end; this.duration = duration;
      DOTween.add(this);
    }

    internal void makeFrom() {
      var current = get();
      start = relative ? current + end : end;
      end = current;
      isFrom = true;
      set(start);
    }

    protected override void startup() {
      if (isFrom) return;
      start = get();
      if (relative) end += start;
    }

    protected override void render(float t) {
      if (offsetAt != null) { set(start + offsetAt(t)); return; }
      set(start + (end - start) * eased(ease, t));
    }
  }

  public sealed class Sequence : Tween {
    readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
    int reached;

    internal Sequence() { DOTween.add(this); }

    internal Sequence append(Tween tween, TweenCallback callback) {
      if (tween != null) { DOTween.tweens.Remove(tween); tween.inSequence = true; }
      items.Add((duration, tween, callback));
      if (tween != null) duration += tween.delay + tween.fullDuration;
      return this;
    }

    protected override void startup() { }

    protected override void render(float t) {
      var at = t * duration;
      if (reached > 0 && at < items[reached - 1].at) resetItems();
      for (; reached < items.Count && items[reached].at <= at; reached++)
        items[reached].callback?.Invoke();
      foreach (var (start, tween, _) in items.Take(reached))
        if (tween != null && !tween.complete && at - start >= tween.delay) tween.goTo(at - start - tween.delay);
    }

    void resetItems() {
      foreach (var (_, tween, _) in items.Take(reached).Reverse()) tween?.rewind();
      reached = 0;
    }

    internal override void rewind() {
      resetItems();
      position = delayPassed = 0;
      complete = false;
    }

    /// <summary>
    /// Plays the tween alongside the last appended one.
    /// </summary>
    internal Sequence join(Tween tween) {
      DOTween.tweens.Remove(tween);
      tween.inSequence = true;
      var at = items.Count == 0 ? 0 : items[items.Count - 1].at;
      items.Add((at, tween, null));
      duration = Math.Max(duration, at + tween.delay + tween.fullDuration);
      return this;
    }
  }

  public static class DOTween {
    internal static readonly List<Tween> tweens = new List<Tween>();
    static DOTweenComponent component;

    internal static void add(Tween t) {
      if (!component) {
        tweens.Clear();
        var go = new GameObject("[DOTween]");
        UnityEngine.Object.DontDestroyOnLoad(go);
        component = go.AddComponent<DOTweenComponent>();
      }
      tweens.Add(t);
    }

    internal static void update(float dt) { foreach (var t in tweens.ToArray()) t.advance(dt); }

    public static Sequence Sequence() => new Sequence();
    public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) =>
      new Tweener(() => { var a = getter(); return new V(a.x, a.y, a.z, 0); }, x => setter(new Vector3(x.X, x.Y, x.Z)),
        new V(endValue.x, endValue.y, endValue.z, 0), duration);
  }

  class DOTweenComponent : MonoBehaviour {
    void Update() => DOTween.update(Time.deltaTime);
  }

  public static class TweenSettingsExtensions {
    public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween {
      t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t;
    }
    public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
    public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween { t.autoKill = autoKill; return t; }
    public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
    public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
    public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
    public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    public static Tweener From(this Tweener t) { t.makeFrom(); return t; }
    public static Sequence Append(this Sequence s, Tween t) => s.append(t, null);
    public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.append(null, callback);
  }

  public static class TweenExtensions {
    public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
    public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
    public static void Restart(this Tween t, bool includeDelay = true) {
      if (!t.active) return;
      t.rewind();
      if (!includeDelay) t.delayPassed = t.delay;
      t.playing = true;
    }
    public static CustomYieldInstruction WaitForCompletion(this Tween t) => new WaitWhile(() => t.active && !t.complete);
  }

  public static class ShortcutExtensions {
    static V v(Vector3 a) => new V(a.x, a.y, a.z, 0);
    static Vector3 v3(V a) => new Vector3(a.X, a.Y, a.Z);

    public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
      new Tweener(() => v(target.localScale), x => target.localScale = v3(x), v(endValue), duration);
    public static Tweener DOScale(this Transform target, float endValue, float duration) =>
      target.DOScale(Vector3.one * endValue, duration);
    /// <summary>
    /// snapping is ignored here, unlike in DOTween, which rounds the values to whole numbers when
    /// it is set.
    /// </summary>
    public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
      new Tweener(() => v(target.localPosition), x => target.localPosition = v3(x), v(endValue), duration);
    /// <summary>
    /// snapping is ignored here, unlike in DOTween, which rounds to whole numbers.
    /// </summary>
    public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
      new Tweener(() => new V(target.localPosition.y), x => {
        var p = target.localPosition; target.localPosition = new Vector3(p.x, x.Y, p.z);
      }, new V(endValue), duration);
    public static Tweener DOFade(this UnityEngine.UI.Graphic target, float endValue, float duration) =>
      new Tweener(() => new V(target.color.a), x => {
        var c = target.color; target.color = new Color(c.r, c.g, c.b, x.X);
      }, new V(endValue), duration);

    /// <summary>
    /// Shakes the local rotation by up to strength degrees on each axis, vibrato times a
    /// second, fading out, and ends where it began.
    /// </summary>
    public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90,
      int vibrato = 10, float randomness = 90, bool fadeOut = true) {
      // randomness is ignored here, unlike in DOTween, where it limits how far each shake
      // direction may stray. Every point is picked independently within ±strength.
      var n = Math.Max(2, (int) (vibrato * duration));
      var points = Enumerable.Range(0, n + 1).Select(i => i == 0 || i == n ? V.Zero : new V(
        UnityEngine.Random.Range(-strength, strength), UnityEngine.Random.Range(-strength, strength),
        UnityEngine.Random.Range(-strength, strength), 0) * (fadeOut ? 1 - (float) i / n : 1)).ToArray();
      var t = new Tweener(() => v(target.localEulerAngles), x => target.localEulerAngles = v3(x), V.Zero, duration) {
        ease = Ease.Linear,
        offsetAt = p => {
          var i = Math.Min((int) (p * n), n - 1);
          return V.Lerp(points[i], points[i + 1], p * n - i);
        }
      };
      return t;
    }
  }

  public enum DOTweenAnimationType { None, LocalMove, Scale, Fade }

  /// <summary>
  /// A tween set up in the inspector; built at Start, so changes made in Awake count.
  /// </summary>
  public class DOTweenAnimation : MonoBehaviour {
    public DOTweenAnimationType animationType;
    public float duration = 1, delay, endValueFloat;
    public Vector3 endValueV3;
    public Ease easeType = Ease.OutQuad;
    public int loops = 1;
    public LoopType loopType;
    public bool autoPlay = true, autoKill = true, isFrom, isRelative;
    public Tween tween { get; private set; }

    void Start() {
      Tweener t;
      switch (animationType) {
        case DOTweenAnimationType.LocalMove: t = transform.DOLocalMove(endValueV3, duration); break;
        case DOTweenAnimationType.Scale: t = transform.DOScale(endValueV3, duration); break;
        case DOTweenAnimationType.Fade: t = GetComponent<UnityEngine.UI.Graphic>().DOFade(endValueFloat, duration); break;
        default: return;
      }
      t.SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType).SetAutoKill(autoKill).SetRelative(isRelative);
      if (isFrom) t.From();
      if (!autoPlay) t.Pause();
      tween = t;
    }
  }
}

namespace DG.Tweening {
  public static class ShortcutExtensionsMore {
    static V v(Vector3 a) => new V(a.x, a.y, a.z, 0);
    static Vector3 v3(V a) => new Vector3(a.X, a.Y, a.Z);

    public static Sequence Join(this Sequence s, Tween t) => s.join(t);

    /// <summary>
    /// Turns the local rotation by the angles, past 360 too.
    /// </summary>
    public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
      new Tweener(() => v(target.localEulerAngles), x => target.localEulerAngles = v3(x), v(endValue), duration);

    /// <summary>
    /// snapping is ignored here, unlike in DOTween, which rounds to whole numbers.
    /// </summary>
    public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
      new Tweener(() => new V(target.position.y), x => {
        var p = target.position; target.position = new Vector3(p.x, x.Y, p.z);
      }, new V(endValue), duration);

    /// <summary>
    /// Swings the scale by the punch, vibrato times, dying out, and ends where it began.
    /// </summary>
    public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
      new Tweener(() => v(target.localScale), x => target.localScale = v3(x), V.Zero, duration) {
        ease = Ease.Linear,
        offsetAt = p => v(punch) * (float) Math.Sin(p * vibrato * Math.PI) * (1 - p)
      };
  }
}
