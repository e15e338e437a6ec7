/*
 * A car select screen variant that builds its screen from only the canvas camera and mouse
 * position; the world model, config, ads, analytics and car unlocks controller passed to
 * createScreen go unused. Its Init reuses the base Init and reports the backing component's game
 * object.
 */
using Assets.Code.Configuration;
using Assets.Code.Init.LocalNotification;
using Assets.Code.Models;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Sounds;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.CalroRa.Components.Interfaces;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Screens.Forwarded {
  public class CarSelectScreenPony : CarSelectScreenBase {
    public override CarSelectScreenBase.Init createScreen(WorldModel world, IGameSpecificConfig config, Future<LORVARELAds> adsF, LORVARELAnalytics analytics, Option<CarUnlocksController> carUnlocksControllerOpt, Camera canvasCamera, IRxVal<ScreenPosition> mouse) {
      return new Init(this, canvasCamera, mouse);
    }

    /// <summary>
    /// new hides the base nested Init name; callers receive this type only through createScreen's
    /// base-typed result.
    /// </summary>
    public new class Init : CarSelectScreenBase.Init {
      private readonly CarSelectScreenPony backing;

      public Init(CarSelectScreenPony backing, Camera canvasCamera, IRxVal<ScreenPosition> mouse) : base(backing, canvasCamera, mouse) {
        this.backing = backing;
      }

      public override GameObject gameObject => backing.gameObject;
    }
  }
}
