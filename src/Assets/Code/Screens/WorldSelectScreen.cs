/*
 * Builds one button per world from a template, forwards clicks as world events, and enables
 * controller scrolling only while the screen is active and its content fits horizontally. Buttons
 * are numbered from 1 and refreshed from the world list on every activation. The scrolling helper
 * and its subscription are held in a tracker and released together by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Unlock;
using JetBrains.Annotations;
using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.dispose;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  public class WorldSelectScreen : ScreenBehaviour {
    [SerializeField, NotNull] GameObject grid;
    [SerializeField, NotNull] WorldButton button;
    [SerializeField, NotNull] GameObject[] noAdsObjectsToDisable;
    [SerializeField, NotNull] UIClickForwarder buyAll;
    [SerializeField, NotNull] Assets.Code.UI.ControllerScrollingGameObject controllerScrolling;
    [SerializeField, NotNull] UnityEngine.UI.CustomScrollRect customScrollRect;

    public class Init : DefaultScreen, IDisposable, IHasBuyWholeGameButton {
      public readonly WorldSelectScreen backing;
      readonly ImmutableArray<WorldModel> worlds;
      /// <summary>
      /// Kept parallel to worlds, so buttons[i] shows worlds[i]; updateComponentState relies on
      /// this.
      /// </summary>
      readonly List<WorldButton> buttons = new List<WorldButton>();

      public UIClickForwarder buyAllContent => backing.buyAll;

      readonly Subject<WorldModel> _worldClick = new Subject<WorldModel>();
      public Observable<WorldModel> worldClick => _worldClick;

      protected readonly DisposableTracker tracker = new DisposableTracker();
      public void Dispose() => tracker.Dispose();

      /// <summary>
      /// True only while the screen is active.
      /// </summary>
      readonly IRxRef<bool> controllerScrollingEnabled = RxRef.a(false);

      public Init(
        WorldSelectScreen backing,
        ImmutableArray<WorldModel> worlds,
        Camera canvasCamera,
        IRxVal<ScreenPosition> mouse
      ) : base(ScreensEnum.WorldSelect) {
        this.backing = backing;
        this.worlds = worlds;
        var controllerScrolling = new Assets.Code.UI.ControllerScrollingGameObject.Init(
          backing.controllerScrolling,
          canvasCamera,
          mouse,
          backing.customScrollRect.some()
        );
        var subscription = controllerScrollingEnabled.zip(backing.customScrollRect.contentFitsHorizontal).subscribe(
          t => {
            controllerScrolling.setEnabled(t._1 && t._2);
          });
        // Tracked so that Dispose releases both.
        tracker.track(controllerScrolling);
        tracker.track(subscription);
        
        for (var i = 0; i < worlds.Length; i++) {
          var button = UnityEngine.Object.Instantiate(backing.button);
          button.transform.SetParent(backing.grid.transform, false);
          button.gameObject.SetActive(true);
          // Copy of the loop index, so each click handler keeps its own world instead of the final
          // value of i.
          var number = i;
          button.onClick.subscribe(_ => _worldClick.push(worlds[number]));
          // Labels are 1-based: the first world shows 1.
          button.setIndex(i + 1);
          buttons.Add(button);
        }

        // The template stays in the scene but hidden, so only its clones appear.
        backing.button.gameObject.SetActive(false);

        updateComponentState();
      }

      public override void onBecomeActive() {
        base.onBecomeActive();
        updateComponentState();
        controllerScrollingEnabled.value = true;
      }
      
      public override void disable() {
        controllerScrollingEnabled.value = false;
        base.disable();
      }

      /// <summary>
      /// Reactivates every button and reapplies its world model, so changes since the last refresh
      /// show up.
      /// </summary>
      public void updateComponentState() {
        for (var i = 0; i < buttons.Count; i++) {
          var worldButton = buttons[i];
          worldButton.gameObject.SetActive(true);
          worldButton.setWorld(worlds[i]);
        }
      }

      /// <summary>
      /// Hides every listed object; nothing here shows them again.
      /// </summary>
      public void disableNoAds() {
        foreach (var noAdsOb in backing.noAdsObjectsToDisable) noAdsOb.SetActive(false);
      }

      public override GameObject gameObject => backing.gameObject;
    }
  }
}
