using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Sounds;
using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens {
  /// <summary>
  /// Shown once every level is done: a sound, and continue.
  /// </summary>
  public class FinishedAllLevelsScreen : ScreenBehaviour {
    [SerializeField, NotNull] UIClickForwarder _continue;

    public class Init : DefaultScreen {
      readonly FinishedAllLevelsScreen backing;
      readonly Option<SoundInfo> sound;

      public Init(FinishedAllLevelsScreen backing, IObserver<ScreenEvent> eventStream, Option<SoundInfo> sound) : base(ScreensEnum.FinishedAllLevels) {
        this.backing = backing;
        this.sound = sound;
        backing._continue.onClick.subscribe(_ => eventStream.push(ScreenEventFinishedAllLevelsContinue.default_));
      }

      public override void onBecomeActive() {
        base.onBecomeActive();
        foreach (var s in sound) s.play();
      }

      public override GameObject gameObject => backing.gameObject;
    }
  }
}
