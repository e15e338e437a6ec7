using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Assets.Code.Init;
using Code.Init;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.LORVARELGame.Data;
using Server;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests {
  public class StartTests : EngineTest {
    /// <summary>
    /// With a root, inactive children are searched too. Without one, GameObject.Find sees only
    /// active objects.
    /// </summary>
    static GameObject find(GameObject root, string name) =>
      root ? root.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject : GameObject.Find(name);
    static string text(GameObject root, string name) => find(root, name).GetComponent<Text>().text;
    static void click(GameObject root, string name) => click(find(root, name));

    [Fact]
    public void theAgeGateWrapsPulsesWhatIsMissingAndCompletesWithDateAndGender() {
      var gate = Player.Scenes.ageGate(null);
      var init = new AgeGate.Init(gate.GetComponent<AgeGate>(), F.none<DateTime>());
      // With no stored date, the middle entry is the blank "----", between 2000 and 2001.
      Assert.Equal(("2000", "----", "2001"), (text(gate, "Year Above"), text(gate, "Year"), text(gate, "Year Below")));

      click(gate, "OK");
      frames(3);
      // OK with nothing chosen pulses the parts still missing (scale above 1) and completes
      // nothing.
      Assert.True(find(gate, "Left").transform.localScale.x > 1);
      Assert.True(find(gate, "Boy Inactive").transform.localScale.x > 1);
      Assert.True(init.dateAndGenderSelected.value.isNone);

      // Left is clicked more often than needed; the year must stop at the current one.
      for (var i = 0; i < 102; i++) click(gate, "Left");
      Assert.Equal(DateTime.Now.Year.ToString(), text(gate, "Year"));
      ExecuteEvents.Execute(find(gate, "Years"), new PointerEventData(null) { delta = new Vector2(0, -85) }, ExecuteEvents.dragHandler);
      Assert.Equal("1901", text(gate, "Year"));

      click(gate, "Girl");
      Assert.True(find(gate, "OK Active").activeSelf);
      click(gate, "OK");
      // Only a year is picked, so the date is the last day of that year.
      Assert.Equal(F.some(F.t(new DateTime(1901, 12, 31), Gender.Girl)), init.dateAndGenderSelected.value);
    }

    [Fact]
    public void aBirthYearAfterTheBlankEntryIsShownWhereItIs() {
      var gate = Player.Scenes.ageGate(null);
      // A stored year is centred with its neighbours either side, not placed relative to the
      // blank.
      new AgeGate.Init(gate.GetComponent<AgeGate>(), F.some(new DateTime(2005, 3, 1)));
      Assert.Equal(("2004", "2005", "2006"), (text(gate, "Year Above"), text(gate, "Year"), text(gate, "Year Below")));
    }

    public StartTests() {
      // Every test starts from an empty data folder, so the first launch is a fresh one.
      Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
      Player.Scenes.register();
    }

    public override void Dispose() {
      // The flag is static; it is reset so later tests get their configs answered.
      ConfigHost.silent = false;
      base.Dispose();
    }

    static bool active(string name) => GameObject.Find(name);

    /// <summary>
    /// Starts the game, stepping until the loader scene is gone; the watcher sees each frame.
    /// </summary>
    static void launch(Action eachFrame) {
      var loading = SceneManager.LoadSceneAsync(Player.Scenes.LOADER);
      var wall = Stopwatch.StartNew();
      do {
        Engine.Step(1f / 60);
        // The short sleep gives asynchronous loading and network work real time between steps.
        Thread.Sleep(1);
        eachFrame();
      } while ((!loading.isDone || SceneManager.GetSceneByName(Player.Scenes.LOADER).isLoaded) && wall.Elapsed.TotalSeconds < 30);
      var screens = Object.FindObjectOfType<Main>().screens;
      Assert.True(screens.start.gameObject.activeInHierarchy && !screens.worldSelect.gameObject.activeInHierarchy);
    }

    /// <summary>
    /// Launches, answering the gates as they come; gives the gates seen, in order.
    /// </summary>
    static List<string> launchPassingGates() {
      var gates = new List<string>();
      launch(() => {
        // The else-if answers at most one gate per frame.
        if (active("ConsentGate")) { gates.Add("consent"); click(null, "Continue"); }
        else if (active("AgeGate")) { gates.Add("age"); click(null, "Left"); click(null, "Girl"); click(null, "OK"); }
      });
      return gates;
    }

    [Fact]
    public void aFreshLaunchAsksConsentThenAgeThenLoadsToTheStartScreenAndTheLoaderSceneGoes() {
      Assert.Equal(new[] { "consent", "age" }, launchPassingGates());
      Assert.False(SceneManager.GetSceneByName(Player.Scenes.LOADER).isLoaded);
      Assert.Null(Object.FindObjectOfType<Loader>());
      // The x-promo corner button opens the more-games screen, which outlives the loader scene.
      for (var i = 0; i < 500 && !active("More Games"); i++) { Engine.Step(1f / 60); Thread.Sleep(1); }
      click(null, "More Games");
      frames(2);
      Assert.True(active("Games"));
    }

    [Fact]
    public void aSecondLaunchSkipsBothGatesAndTheBarStepsUpThroughTheStages() {
      launchPassingGates();
      var firstBootup = PlayerPrefs.GetString("first-bootup-date");
      // A reset engine with the same prefs stands for a second start of the game.
      Engine.Reset();
      Player.Scenes.register();
      var bar = new List<float>();
      var stages = new List<string>();
      launch(() => {
        Assert.False(active("ConsentGate") || active("AgeGate"));
        var loader = GameObject.Find("Loading Bar");
        // Only changed bar values are recorded, so each stage adds one entry.
        if (loader && (bar.Count == 0 || bar.Last() != loader.GetComponent<Slider>().value)) bar.Add(loader.GetComponent<Slider>().value);
        var status = GameObject.Find("Status")?.GetComponent<Text>().text;
        if (status != null && stages.LastOrDefault() != status) stages.Add(status);
      });
      Assert.Equal(bar.OrderBy(v => v), bar);
      // After the scene load (to 0.7), each of the 8 stages is a step of 0.3 / 8.
      Assert.Equal(Enumerable.Range(0, 8).Select(n => 0.7f + n * 0.3f / 8), bar.Where(v => v >= 0.7f), new FloatEq());
      Assert.Contains("Loading: WaitingForConfigs", stages);
      Assert.Equal("Loaded", stages.Last());
      // The first-bootup date is written on the first launch only.
      Assert.Equal(firstBootup, PlayerPrefs.GetString("first-bootup-date"));
      Assert.NotEqual("", firstBootup);
    }

    /// <summary>
    /// The 1e-4 tolerance absorbs float rounding in 0.7 + n * 0.0375. The constant hash sends every
    /// pair to Equals.
    /// </summary>
    class FloatEq : IEqualityComparer<float> {
      public bool Equals(float a, float b) => Math.Abs(a - b) < 1e-4;
      public int GetHashCode(float f) => 0;
    }

    [Fact]
    public void aConfigFetchTimingOutStillStartsOnTheDefaults() {
      ConfigHost.silent = true;
      var logs = new List<string>();
      Application.logMessageReceived += (m, _, __) => logs.Add(m);
      launchPassingGates();
      Assert.Contains(logs, l => l.Contains("Not all configs came in"));
      // Startup must have waited out the config fetch, at least 5 s of real time, before going on.
      Assert.True(Time.realtimeSinceStartup >= 5);
    }

    [Fact]
    public void thePlayersThirdLaunchAsksToRateUsBesideTheSidebarAndAboutsNoteIsADialogThatCloses() {
      // Two launches are already counted, so this run is the third.
      PlayerPrefs.SetInt("rate-us-launches", 2);
      var output = new StringWriter();
      using (var server = new StandInServer())
        Player.Program.run(server, new StringReader(
          "click Continue\nclick Right\nclick Girl\nclick OK\nframes 300\nscreen\nclick Rate\n" +
          "click About\nclick Data Collection Toggle\nscreen\nclick Dialog Button 1\nscreen\n" +
          // The setting is the process's: a second toggle puts it back for the tests after.
          "click Data Collection Toggle\nclick Dialog Button 1\n" +
          // Each sidebar place shows once its logo has come over HTTP.
          "click Close About\nframes 600\nscreen\n"), output);
      var lines = output.ToString().Split('\n').Select(l => l.TrimEnd()).ToArray();
      Assert.Contains("clickable Rate", lines);
      Assert.Contains("clickable Game Button #2", lines);
      Assert.Contains("[url] market://details?id=" + Application.identifier, lines);
      // Of the three screens, only the one after the toggle shows the dialog.
      Assert.Single(lines, l => l.StartsWith("text Dialog Text: "));
      Assert.Single(lines, l => l == "clickable Dialog Button 1");
    }

    [Fact]
    public void thePlayersDebugTapSequenceShowsTheConsoleAndItsEntriesRun() {
      var screen = new[] { 0, 1, 3, 1, 0, 2, 3, 2, 3 }
        .Select(r => $"tap {(r % 2 + 0.5f) * Screen.width / 2} {(1.5f - r / 2) * Screen.height / 2}\n");
      var output = new StringWriter();
      using (var server = new StandInServer())
        Player.Program.run(server, new StringReader(
          "click Privacy Policy\nclick Continue\nclick Left\nclick Boy\nclick OK\nframes 300\n" + string.Concat(screen) +
          "screen\nclick LORVARELGame - Errors/Throw Exception\nclick FPS/target fps=30\n"), output);
      var lines = output.ToString().Split('\n').Select(l => l.TrimEnd()).ToArray();
      Assert.Contains("[url] " + ConsentGate.PRIVACY_POLICY_LINK, lines);
      Assert.Contains("clickable Play", lines);
      Assert.Contains("clickable FPS/target fps=30", lines);
      // The console entry really ran: the target frame rate changed.
      Assert.Equal(30, Application.targetFrameRate);
    }
  }
}
