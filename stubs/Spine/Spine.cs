// Stand-in for the Spine runtime (skeletal animation), the parts the game's scripts reach: skeleton
// data with slots, skins and animations; a skeleton whose slots carry colours (and the second
// colour's u2/v2 the game packs in) and attachments from its skin; animations as colour timelines;
// an animation state with tracks that Update advances and Apply poses onto a skeleton; atlases of
// pages and regions. Data is built by the host in code: nothing is read from Spine's files.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Spine {
  public class ExposedList<T> : IEnumerable<T> {
    public T[] Items = new T[0];
    public int Count;
    public void Add(T item) {
      if (Count == Items.Length) System.Array.Resize(ref Items, System.Math.Max(4, Count * 2));
      Items[Count++] = item;
    }
    public IEnumerator<T> GetEnumerator() => Items.Take(Count).GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class SlotData {
    public readonly int index;
    public readonly string name;
    public float r = 1, g = 1, b = 1, a = 1;
    /// <summary>
    /// The attachment the slot shows in the setup pose, looked up in the skin.
    /// </summary>
    public string attachmentName;
    public SlotData(int index, string name) { this.index = index; this.name = name; }
  }

  public class SkeletonData {
    public string name;
    public readonly ExposedList<SlotData> slots = new ExposedList<SlotData>();
    public readonly ExposedList<Skin> skins = new ExposedList<Skin>();
    public readonly List<Animation> animations = new List<Animation>();
    /// <summary>
    /// The first skin, if any: where a slot's attachment is looked up when the skin has none.
    /// </summary>
    public Skin DefaultSkin => skins.Count > 0 ? skins.Items[0] : null;
    public Animation FindAnimation(string animationName) => animations.FirstOrDefault(a => a.name == animationName);
  }

  public class Skin {
    public readonly string name;
    readonly Dictionary<(int, string), Attachment> attachments = new Dictionary<(int, string), Attachment>();
    public Skin(string name) { this.name = name; }
    public void AddAttachment(int slotIndex, string attachmentName, Attachment attachment) =>
      attachments[(slotIndex, attachmentName)] = attachment;
    public Attachment GetAttachment(int slotIndex, string attachmentName) =>
      attachmentName != null && attachments.TryGetValue((slotIndex, attachmentName), out var a) ? a : null;
  }

  public abstract class Attachment {
    public string Name { get; }
    protected Attachment(string name) { Name = name; }
  }

  public class RegionAttachment : Attachment {
    /// <summary>
    /// The atlas region it draws.
    /// </summary>
    public object RendererObject { get; set; }
    public float width, height;
    public RegionAttachment(string name) : base(name) { }
  }

  public class MeshAttachment : Attachment {
    public object RendererObject { get; set; }
    public MeshAttachment(string name) : base(name) { }
  }

  public class Slot {
    public readonly SlotData data;
    public readonly Skeleton skeleton;
    public float R, G, B, A;
    /// <summary>
    /// The game's second colour's green and blue (its red goes in A).
    /// </summary>
    public float u2, v2;
    public Attachment Attachment { get; set; }
    public Slot(SlotData data, Skeleton skeleton) { this.data = data; this.skeleton = skeleton; SetToSetupPose(); }
    public void SetToSetupPose() {
      R = data.r; G = data.g; B = data.b; A = data.a;
      Attachment = skeleton.GetAttachment(data.index, data.attachmentName);
    }
  }

  public class Skeleton {
    public readonly SkeletonData data;
    public readonly ExposedList<Slot> slots = new ExposedList<Slot>();
    public Skin skin;
    public float R = 1, G = 1, B = 1, A = 1;
    public SkeletonData Data => data;

    public Skeleton(SkeletonData data) {
      this.data = data;
      foreach (var sd in data.slots) slots.Add(new Slot(sd, this));
    }

    /// <summary>
    /// Null when no slot has that name.
    /// </summary>
    public Slot FindSlot(string slotName) => slots.FirstOrDefault(s => s.data.name == slotName);
    /// <summary>
    /// Slots show their setup attachments as the new skin has them.
    /// </summary>
    public void SetSkin(Skin newSkin) {
      skin = newSkin;
      foreach (var s in slots) s.Attachment = GetAttachment(s.data.index, s.data.attachmentName);
    }
    public Attachment GetAttachment(int slotIndex, string attachmentName) =>
      skin?.GetAttachment(slotIndex, attachmentName) ?? data.DefaultSkin?.GetAttachment(slotIndex, attachmentName);
  }

  public interface Timeline { void Apply(Skeleton skeleton, float time); }

  /// <summary>
  /// A slot's colour over time, linear between frames of (time, r, g, b, a).
  /// </summary>
  public class ColorTimeline : Timeline {
    readonly int slotIndex;
    readonly float[] frames;
    public ColorTimeline(int slotIndex, params float[] frames) { this.slotIndex = slotIndex; this.frames = frames; }
    public void Apply(Skeleton skeleton, float time) {
      var n = frames.Length / 5;
      var i = 0;
      while (i < n - 1 && frames[(i + 1) * 5] <= time) i++;
      var j = System.Math.Min(i + 1, n - 1);
      float t0 = frames[i * 5], t1 = frames[j * 5];
      var k = t1 > t0 ? System.Math.Clamp((time - t0) / (t1 - t0), 0, 1) : 0;
      float at(int c) => frames[i * 5 + c] + (frames[j * 5 + c] - frames[i * 5 + c]) * k;
      var slot = skeleton.slots.Items[slotIndex];
      slot.R = at(1); slot.G = at(2); slot.B = at(3); slot.A = at(4);
    }
  }

  public class Animation {
    public readonly string name;
    public readonly float duration;
    readonly Timeline[] timelines;
    public Animation(string name, float duration, params Timeline[] timelines) {
      this.name = name; this.duration = duration; this.timelines = timelines;
    }
    public void Apply(Skeleton skeleton, float time) { foreach (var t in timelines) t.Apply(skeleton, time); }
  }

  public class AnimationStateData {
    public SkeletonData SkeletonData { get; }
    public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
  }

  public class TrackEntry {
    public Animation Animation { get; internal set; }
    public bool Loop { get; set; }
    public float TrackTime { get; set; }
  }

  public class AnimationState {
    public AnimationStateData Data { get; }
    readonly List<TrackEntry> tracks = new List<TrackEntry>();
    public AnimationState(AnimationStateData data) { Data = data; }

    public TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks[trackIndex] : null;
    public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) {
      var animation = Data.SkeletonData.FindAnimation(animationName)
        ?? throw new System.ArgumentException("Animation not found: " + animationName);
      while (tracks.Count <= trackIndex) tracks.Add(null);
      return tracks[trackIndex] = new TrackEntry { Animation = animation, Loop = loop };
    }

    /// <summary>
    /// Advances every track by delta; the game's build also passes the unscaled delta,
    /// which no part here is timed by.
    /// </summary>
    public void Update(float delta, float unscaledDelta = 0) {
      foreach (var t in tracks) if (t != null) t.TrackTime += delta;
    }

    /// <summary>
    /// Poses the skeleton at each track's time: looping tracks wrap, others hold the end.
    /// </summary>
    public void Apply(Skeleton skeleton) {
      foreach (var t in tracks) {
        if (t == null) continue;
        var d = t.Animation.duration;
        var time = d <= 0 ? 0 : t.Loop ? t.TrackTime % d : System.Math.Min(t.TrackTime, d);
        t.Animation.Apply(skeleton, time);
      }
    }
  }

  public class AtlasPage {
    public string name;
    public int width, height;
    /// <summary>
    /// The page's material.
    /// </summary>
    public object rendererObject;
  }

  public class AtlasRegion {
    public AtlasPage page;
    public string name;
    public int width, height;
    /// <summary>
    /// The region's corners on its page, 0..1 from the page's first pixel row and column.
    /// </summary>
    public float u, v, u2, v2;
  }

  public class Atlas {
    readonly List<AtlasPage> pages;
    readonly List<AtlasRegion> regions;
    public Atlas(List<AtlasPage> pages, List<AtlasRegion> regions) { this.pages = pages; this.regions = regions; }
    public AtlasRegion FindRegion(string name) => regions.FirstOrDefault(r => r.name == name);
  }
}
