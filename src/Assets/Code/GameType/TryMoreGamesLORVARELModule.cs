/*
 * Asset holding the "more games" and "finished all levels" screen prefabs. Init builds both
 * screens from clones of those prefabs and wires them to the same event stream. It then exposes
 * them as separate fields and as a screens list, with finished-all-levels first and more-games
 * second.
 */
using System.Collections.Immutable;
using Assets.Code.Screens;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.MoreGames;
using Assets.Code.Sounds;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.GameType {
  [AdvancedInspector.AdvancedInspector]
  [CreateAssetMenu(menuName = "Build/More Games Module")]
  public class TryMoreGamesLORVARELModule : ScriptableObject {
    public class Init {
      public readonly FinishedAllLevelsScreen.Init finishedAllLevels;
      public readonly LORVARELMoreGamesScreen.InitBase moreGamesScreen;
      public readonly ImmutableList<IScreen> screens;

      public Init(
        TryMoreGamesLORVARELModule module,
        LORVARELAnalytics analytics,
        IDelayedInitSubsystem<TLPXPromoStatefulConfig> lorvarelXPromoConfig,
        IObserver<ScreenEvent> eventStream,
        Camera canvasCamera,
        IRxVal<ScreenPosition> mouse,
        Option<SoundInfo> finishedAllLevelsSound
      ) {
        finishedAllLevels = new FinishedAllLevelsScreen.Init(
          module.finishedAllLevelsScreen.clone(),
          eventStream,
          finishedAllLevelsSound
        );

        moreGamesScreen = new LORVARELMoreGamesScreen.InitBase(
          module.moreGamesScreen.clone(),
          analytics,
          lorvarelXPromoConfig,
          eventStream,
          canvasCamera,
          mouse
        );

        // The cast fixes the element type to IScreen. Without it, generic inference sees two
        // unrelated screen types and the call would not compile.
        screens = ImmutableList.Create(
          finishedAllLevels as IScreen,
          moreGamesScreen
        );
      }
    }

    /// <summary>
    /// These prefab references are private and reach the screens only through Init.
    /// </summary>
    [SerializeField]
    LORVARELMoreGamesScreen moreGamesScreen;
    [SerializeField]
    FinishedAllLevelsScreen finishedAllLevelsScreen;
  }
}
