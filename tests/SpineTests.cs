using System.Collections.Generic;
using System.Linq;
using Assets.Code.Spine;
using Code.Extensions;
using Spine;
using Spine.Unity;
using UnityEngine;
using Xunit;

namespace Game.Tests {
  public class SpineTests : EngineTest {
    readonly Material pageMaterial;
    readonly AtlasRegion region;

    public SpineTests() {
      pageMaterial = new Material(Shader.Find("Spine/Skeleton")) { mainTexture = new Texture2D(8, 4) };
      // The region's UVs fall on pixel edges of the 8x4 page: x 2..6 and y 1..3, a 4x2 block. The
      // opacity test checks exactly that block, pixel by pixel.
      region = new AtlasRegion {
        page = new AtlasPage { rendererObject = pageMaterial, width = 8, height = 4 },
        name = "wheel", width = 4, height = 2, u = 2 / 8f, v = 1 / 4f, u2 = 6 / 8f, v2 = 3 / 4f
      };
    }

    /// <summary>
    /// Slots "a" and "b" with region attachments; skins "default", "red", "blue"; a 1 s
    /// animation "fade" taking slot a from white to black.
    /// </summary>
    SkeletonDataAsset dataAsset() {
      var data = new SkeletonData();
      foreach (var name in new[] { "a", "b" })
        data.slots.Add(new SlotData(data.slots.Count, name) { attachmentName = "img" });
      foreach (var name in new[] { "default", "red", "blue" }) {
        var skin = new Skin(name);
        for (var i = 0; i < 2; i++) skin.AddAttachment(i, "img", new RegionAttachment(name) { RendererObject = region, width = 100, height = 100 });
        data.skins.Add(skin);
      }
      data.animations.Add(new Spine.Animation("fade", 1, new ColorTimeline(0, 0, 1, 1, 1, 1, 1, 0, 0, 0, 1)));
      var asset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
      asset.skeletonData = data;
      return asset;
    }

    GameObject skeleton<T>(params (string, object)[] fields) where T : Component {
      var go = new GameObject("spine");
      // The object stays inactive until the test component's fields are set, so Awake and OnEnable
      // see the configured values rather than defaults.
      go.SetActive(false);
      go.AddComponent<SkeletonAnimation>().skeletonDataAsset = dataAsset();
      add<T>(go, fields);
      go.SetActive(true);
      return go;
    }

    static Color[] colors(GameObject go) => go.GetComponent<MeshFilter>().mesh.colors;

    [Fact]
    public void slotColoursShowInTheFirstFrame() {
      var one = skeleton<SpineSlotColor>(("targetSlot", "b"), ("color", Color.red));
      var many = skeleton<SpineMultipleSlotColor>(("targetSlot", new[] { "a", "b" }), ("color", Color.green));
      frames(1);
      // Each region attachment is a quad of 4 vertices, so every fourth colour is one per slot.
      // Slot a keeps white and only slot b turns red.
      Assert.Equal(new[] { Color.white, Color.red }, colors(one).Where((_, i) => i % 4 == 0));
      Assert.All(colors(many), c => Assert.Equal(Color.green, c));
    }

    [Fact]
    public void twoColoursArePackedIntoTheSlotAndTheMesh() {
      var go = skeleton<SpineSlotColor>(("targetSlot", "a"));
      frames(1);
      var slot = go.GetComponent<SkeletonAnimation>().skeleton.FindSlot("a");
      slot.Set2Colors(new Color(0.1f, 0.2f, 0.3f), new Color(0.4f, 0.5f, 0.6f));
      frames(1);
      // The light colour's rgb goes into the vertex colour, and the dark colour's r becomes its
      // alpha: (0.1, 0.2, 0.3) plus 0.4.
      Assert.Equal(new Color(0.1f, 0.2f, 0.3f, 0.4f), colors(go)[0]);
      // The dark colour's g and b ride in the second UV channel: (0.5, 0.6).
      Assert.Equal(new Vector2(0.5f, 0.6f), go.GetComponent<MeshFilter>().mesh.uv2[0]);
    }

    [Fact]
    public void randomSkinIsNeverTheFirst() {
      var skins = Enumerable.Range(0, 30).Select(_ => skeleton<SpineRandomSkin>()).ToArray();
      frames(1);
      var names = skins.Select(go => go.GetComponent<SkeletonAnimation>().skeleton.skin.name).Distinct().OrderBy(n => n);
      // With thirty draws both remaining skins turn up, and "default" must never be among them.
      Assert.Equal(new[] { "blue", "red" }, names);
    }

    [Fact]
    public void secondTrackAppliesItsOwnAnimationAtItsTimeScale() {
      var go = skeleton<SpineAnimationSecondTrack>(("animationName", "fade"), ("timeScale", 0.5f));
      set(go.GetComponent<SpineAnimationSecondTrack>(), "animation", go.GetComponent<SkeletonAnimation>());
      // One second of play at timeScale 0.5 is 0.5 s into the 1 s "fade", halfway from white to
      // black.
      Engine.Run(1, 0.1f);
      Assert.Equal(new Color(0.5f, 0.5f, 0.5f), colors(go)[0]);
      // Track 0 stays empty, so the colour comes from the second track alone.
      Assert.Null(go.GetComponent<SkeletonAnimation>().state.GetCurrent(0));
    }

    [Fact]
    public void animationRunsOnlyWhileACameraSeesIt() {
      var cam = new GameObject("cam") { tag = "MainCamera" };
      cam.AddComponent<Camera>();
      var go = skeleton<SpineAnimateOnlyVisible>();
      var anim = go.GetComponent<SkeletonAnimation>();
      frames(2);
      Assert.True(anim.enabled);
      go.transform.position = new Vector3(100, 0);
      frames(2);
      Assert.False(anim.enabled);
      go.transform.position = Vector3.zero;
      frames(1);
      Assert.True(anim.enabled);
    }

    AtlasAsset atlas() {
      var asset = ScriptableObject.CreateInstance<AtlasAsset>();
      asset.atlas = new Atlas(new List<AtlasPage> { region.page }, new List<AtlasRegion> { region });
      return asset;
    }

    [Fact]
    public void atlasRendererPacksColoursAndConvertsTheMaterialOnce() {
      var go = new GameObject("atlas");
      var r = add<SpineAtlasRenderer>(go, ("atlasAsset", atlas()), ("atlasRegion", "wheel"),
        ("color1", new Color(1, 0, 0)), ("color2", new Color(0.5f, 0.25f, 0.75f)));
      var mesh = go.GetComponent<MeshFilter>().mesh;
      // The 4x2 pixel region comes out as 0.04 by 0.02 units, i.e. 4 / 100 and 2 / 100.
      Assert.Equal(new Vector3(0.04f, 0.02f), mesh.bounds.size);
      // Colours are packed as in Set2Colors: color1's rgb with color2's r as alpha, and color2's g
      // and b in uv2.
      Assert.Equal(new Color(1, 0, 0, 0.5f), mesh.colors[3]);
      Assert.Equal(new Vector2(0.25f, 0.75f), mesh.uv2[3]);
      // Until a prototype is given, the page material is used as is, not copied.
      Assert.Same(pageMaterial, go.GetComponent<MeshRenderer>().sharedMaterial);
      var prototype = new Material(Shader.Find("Alpha"));
      r.setMaterialPrototype(prototype);
      var converted = go.GetComponent<MeshRenderer>().sharedMaterial;
      Assert.Equal(prototype.shader, converted.shader);
      Assert.Same(pageMaterial.mainTexture, converted.mainTexture);
      // Setting the region again must reuse the converted material instead of building another.
      r.setAtlasRegion("wheel");
      Assert.Same(converted, go.GetComponent<MeshRenderer>().sharedMaterial);
    }

    [Fact]
    public void attachmentMaterialSwapsTheRegionPageAndKeepsTheOriginal() {
      var go = skeleton<SpineSlotColor>(("targetSlot", "a"));
      frames(1);
      var attachment = go.GetComponent<SkeletonAnimation>().skeleton.FindSlot("a").Attachment;
      var prototype = new Material(Shader.Find("Tint"));
      SpineAttachmentMaterial.attachmentUpdateMaterial(attachment, prototype);
      frames(1);
      var material = go.GetComponent<MeshRenderer>().sharedMaterial;
      Assert.Equal(prototype.shader, material.shader);
      Assert.Same(pageMaterial.mainTexture, material.mainTexture);
      // A second call with the same prototype must leave the same material instance on the
      // renderer.
      SpineAttachmentMaterial.attachmentUpdateMaterial(attachment, prototype);
      frames(1);
      Assert.Same(material, go.GetComponent<MeshRenderer>().sharedMaterial);
    }

    [Fact]
    public void atlasTestMakesExactlyTheRegionOpaqueInACopy() {
      var go = new GameObject("atlas");
      var original = (Texture2D) pageMaterial.mainTexture;
      add<SpineAtlasTest>(go, ("atlasAsset", atlas()), ("atlasRegion", "wheel"));
      var copy = (Texture2D) go.GetComponent<MeshRenderer>().material.mainTexture;
      // The opaque block is written into a copy of the page texture.
      Assert.NotSame(original, copy);
      for (var y = 0; y < 4; y++)
        for (var x = 0; x < 8; x++)
          Assert.Equal(x >= 2 && x < 6 && y >= 1 && y < 3 ? 1f : 0f, copy.GetPixel(x, y).a);
      // The page's own texture must come out unchanged, alpha 0 everywhere.
      Assert.All(original.GetPixels32(), p => Assert.Equal(0, p.a));
    }
  }
}
