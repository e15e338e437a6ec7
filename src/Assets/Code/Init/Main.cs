using System;
using Assets.Code.GameType;
using Assets.Code.Screens;
using Assets.Code.Screens.Forwarded;
using com.beltelor.CalroRa.Components;
using com.beltelor.LORVARELGame.Components.AdditionalButtonsPanel;
using com.beltelor.LORVARELGame.Components.OfferwallButtonPositions;
using UnityEngine;

namespace Assets.Code.Init {
  /// <summary>
  /// The main scene's object: what the Loader and the main controllers take from the scene.
  /// </summary>
  public class Main : MonoBehaviour {
    public DataForGameType gameData;
    public MainScreens screens;
    public Canvas canvas, canvasForeground;
    public Camera canvasCamera;
    public RateUs rateUs;
    /// <summary>
    /// The menus' background and terrain, shown while no level runs.
    /// </summary>
    public GameObject background, menuTerrain;
    /// <summary>
    /// Plays the game data's background audio in the menus.
    /// </summary>
    public AudioSource backgroundAudio;
    public Transform gyroBackgroundParent;
    public AdditionalButtonsPanel additionalButtonsPanel;
    public OfferwallButtonPositions offerwallButtonPositions;
    public AudioClip coinCollectSound;
    public GameObject splashGo, smokeGo;
    /// <summary>
    /// The source the game's AudioPlayer plays through.
    /// </summary>
    public AudioSource audioBinding;
  }

  /// <summary>
  /// The main scene's screens, each built into its Init by the main controller.
  /// </summary>
  [Serializable] public class MainScreens {
    public StartScreen start;
    public WorldSelectScreen worldSelect;
    /// <summary>
    /// The flavor's car select screen (Pony's).
    /// </summary>
    public CarSelectScreenBase carSelect;
    public AboutScreen about;
    public NoAdsScreen noAds;
    /// <summary>
    /// The menus' buttons to the about and no-ads screens, and the car select's play.
    /// </summary>
    public UIClickForwarder aboutButton, noAdsButton, carSelectPlay;
  }
}
