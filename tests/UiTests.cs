using System.Collections.Generic;
using System.Linq;
using Code.UI;
using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Reactive;
using game_general.Utils.Behaviours;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
  public class UiTests : EngineTest {
    static RectTransform rect(string name, Vector2 size, Transform parent = null) {
      var rt = (RectTransform) new GameObject(name, typeof(RectTransform)).transform;
      rt.SetParent(parent, false);
      rt.sizeDelta = size;
      return rt;
    }

    static void pointer<T>(GameObject go, ExecuteEvents.EventFunction<T> f, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
      where T : IEventSystemHandler => ExecuteEvents.Execute(go, new PointerEventData(null) { button = button }, f);

    [Fact]
    public void keepAspectFollowsTheWidthAsTheParentResizes() {
      var panel = rect("panel", new Vector2(300, 100));
      var img = rect("img", new Vector2(0, 50), panel);
      add<UIKeepAspect>(img.gameObject, ("ratio", 1.5f), ("resizeType", UIKeepAspect.Type.RESIZE_HEIGHT));
      img.anchorMin = new Vector2(0, 0.5f);
      img.anchorMax = new Vector2(1, 0.5f);
      // The stretched anchors give width 300, and height follows as 300 / 1.5 = 200. At width 600
      // it becomes 400.
      Assert.Equal(new Vector2(300, 200), img.rect.size);
      panel.sizeDelta = new Vector2(600, 100);
      Assert.Equal(new Vector2(600, 400), img.rect.size);
    }

    [Fact]
    public void scalersScaleByTheSizeAndScaleDownFurtherBelowOne() {
      var box = rect("box", new Vector2(200, 50));
      add<UIScaleOnChage>(box.gameObject, ("target", 400f));
      box.sizeDelta = new Vector2(800, 50);
      // The scale is width over target: 800 / 400 = 2.
      Assert.Equal(Vector3.one * 2, box.localScale);
      var screen = rect("screen", new Vector2(1280, 720));
      var content = new GameObject("content").transform;
      add<AspecRatioScalerDown>(screen.gameObject, ("target", content));
      screen.sizeDelta = new Vector2(640, 720);
      Assert.Equal(new Vector3(0.45f, 0.45f, 0.9f), content.localScale);
      screen.sizeDelta = new Vector2(1280, 720);
      // Back at 1280x720 the content returns to scale 1.
      Assert.Equal(Vector3.one, content.localScale);
    }

    [Fact]
    public void downUpStaysDownUntilTheLastLeftUpAndClearsWhenDisabled() {
      var button = new GameObject("button");
      var d = button.AddComponent<UIDownUp>();
      var seen = new List<bool>();
      d.isDownRx.subscribe(seen.Add);
      pointer(button, ExecuteEvents.pointerDownHandler);
      pointer(button, ExecuteEvents.pointerDownHandler);
      pointer(button, ExecuteEvents.pointerUpHandler);
      // Only left-button releases count; a right-button up leaves it down.
      pointer(button, ExecuteEvents.pointerUpHandler, PointerEventData.InputButton.Right);
      Assert.True(d.isDown);
      pointer(button, ExecuteEvents.pointerUpHandler);
      // A second left up while already up must not emit again.
      pointer(button, ExecuteEvents.pointerUpHandler);
      pointer(button, ExecuteEvents.pointerDownHandler);
      d.enabled = false;
      d.enabled = true;
      pointer(button, ExecuteEvents.pointerDownHandler);
      pointer(button, ExecuteEvents.pointerUpHandler);
      // Starts false, true on the first down, and false on the last left up. Then true on the next
      // down, false when disabled, then true and false again.
      Assert.Equal(new[] { false, true, false, true, false, true, false }, seen);
    }

    [Fact]
    public void blockBarFillsWholeBlocksThenTheFractionAndReportsClicks() {
      var bar = new GameObject("bar");
      var first = new GameObject("block");
      first.transform.SetParent(bar.transform);
      var fill = first.AddComponent<Image>();
      fill.color = Color.red;
      var b = add<BlockBar>(bar, ("_firstBlock", add<BlockBarElement>(first, ("bar", fill))));
      b.maxActions = 3;
      b.activeActions = 2.4f;
      // A frame passes so the extra blocks can be built from the first one.
      frames(1);
      var images = bar.GetComponentsInChildren<BlockBarElement>().Select(e => e.bar).ToArray();
      // 2.4 of 3 fills two whole blocks and 0.4 of the third.
      Assert.Equal(new[] { 1, 1, 0.4f }, images.Select(i => Mathf.Round(i.fillAmount * 100) / 100));
      Assert.All(images, i => Assert.Equal(Color.red, i.color));
      b.activeActions = 0;
      // At zero, every block shows full but as white at alpha 0.3.
      Assert.All(images, i => Assert.Equal((1f, new Color(1, 1, 1, 0.3f)), (i.fillAmount, i.color)));
      b.activeActions = 3;
      Assert.All(images, i => Assert.Equal(1, i.fillAmount));
      var clicks = new List<int>();
      b.click.subscribe(clicks.Add);
      foreach (var i in new[] { 2, 0 }) pointer(images[i].gameObject, ExecuteEvents.pointerClickHandler);
      // Clicks report block numbers from 1: index 2 gives 3, index 0 gives 1.
      Assert.Equal(new[] { 3, 1 }, clicks);
      b.maxActions = 2;
      frames(1);
      b.activeActions = 4;
      b.maxActions = 4;
      images = bar.GetComponentsInChildren<BlockBarElement>().Select(e => e.bar).ToArray();
      Assert.All(images, i => Assert.Equal((1f, Color.red), (i.fillAmount, i.color)));
      b.maxActions = 0;
      frames(1);
      // Even at maxActions 0, the first block stays.
      Assert.Single(bar.GetComponentsInChildren<BlockBarElement>());
    }
  }
}
