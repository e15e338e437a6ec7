using System;
using System.IO;
using System.Linq;
using System.Threading;
using com.beltelor.CalroRa.Components.DebugConsole;
using Server;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player {
  /// <summary>
  /// The engine's part: starts the server stand-in and points the settings at it, keeps the
  /// PlayerPrefs in a file, loads the first scene, then steps the frame loop and runs the commands
  /// read, one a line: click NAME (an object, NAME #2 the second of that name, or a console entry once the console
  /// shows), tap X Y, keys NAME..., frames N, screen, quit.
  /// </summary>
  public static class Program {
    const float DT = 1f / 60;
    /// <summary>
    /// Frames run after every command, so its effects show.
    /// </summary>
    const int FRAMES_PER_COMMAND = 10;

    public static void Main() {
      if (Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") == null)
        PlayerPrefs.path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "kids-racing-player", "prefs.json");
      // The game's device: an Android phone with the player's e-mail account on it.
      Application.platform = RuntimePlatform.Android;
      Java.AccountManager.accounts.Add(new Java.Account("player@example.com", "com.google"));
      using (var server = new StandInServer()) run(server, Console.In, Console.Out);
    }

    /// <summary>
    /// Points the settings the game reads at the server stand-in.
    /// </summary>
    public static void pointSettingsAt(StandInServer server) {
      var flavor = FKRsGeneratedBuildInfo.flavor.ToString().ToLowerInvariant();
      void set(string name, string value) => Environment.SetEnvironmentVariable(name, value);
      set("CUSTOM_TEST_GAME_COMMON_CONFIG", server.url + "game-common.json");
      set("CUSTOM_TEST_GAME_CONFIG", server.url + $"game-{flavor}.json");
      set("CUSTOM_LORVAREL_GAME_TEST_CONFIG", server.url + "lorvarel-game.json");
      set("CUSTOM_XPROMO_TEST_CONFIG", server.url + "xpromo.json");
      set("CRUNCHY_URL", server.url + "crunchy");
      set("GA_URL", server.url + "collect");
      set("ANALYTICS_IDS", "UA-0-1");
      set("SENTRY_DSN", $"http://public:secret@{new Uri(server.url).Authority}/1");
    }

    public static void run(StandInServer server, TextReader input, TextWriter output) {
      pointSettingsAt(server);
      Application.LogCallback onLog = (m, _, t) => output.WriteLine($"[log {t}] {m}");
      Application.logMessageReceived += onLog;
      var urls = Application.openedUrls.Count;
      var posts = server.posted.Count;
      void step(int n) {
        for (var i = 0; i < n; i++) {
          Engine.Step(DT);
          Thread.Sleep(1);
        }
        foreach (var url in Application.openedUrls.Skip(urls)) output.WriteLine($"[url] {url}");
        urls = Application.openedUrls.Count;
        var all = server.posted;
        foreach (var post in all.Skip(posts)) output.WriteLine($"[report] {post}");
        posts = all.Count;
      }

      try {
        Scenes.register();
        SceneManager.LoadSceneAsync(Scenes.LOADER);
        step(FRAMES_PER_COMMAND);
        string line;
        while ((line = input.ReadLine()) != null) {
          var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
          if (words.Length == 0) continue;
          var rest = string.Join(' ', words.Skip(1));
          switch (words[0]) {
            case "quit": return;
            case "click":
              var target = clickables().FirstOrDefault(c => c.label == rest).go;
              var entry = DConsole.instance.commands.Where(c => c.ToString() == rest).Take(1).ToArray();
              if (target) click(target);
              else if (entry.Length > 0) {
                // As a click on the console's button: what the entry throws is logged, the game goes on.
                try { output.WriteLine($"[console] {rest}: {entry[0].invoke()}"); }
                catch (Exception e) { Debug.LogException(e); }
              }
              else output.WriteLine($"No clickable '{rest}'");
              break;
            case "tap":
              Input.tap(float.Parse(words[1]), float.Parse(words[2]));
              break;
            case "keys":
              Input.held.Clear();
              foreach (var key in words.Skip(1)) Input.held.Add(Enum.Parse<KeyCode>(key, true));
              break;
            case "frames": step(int.Parse(words[1])); continue;
            case "screen":
              foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>()) output.WriteLine($"text {text.name}: {text.text}");
              foreach (var c in clickables()) output.WriteLine($"clickable {c.label}");
              foreach (var c in DConsole.instance.commands) output.WriteLine($"clickable {c}");
              continue;
            default: output.WriteLine($"Unknown command: {line}"); continue;
          }
          step(FRAMES_PER_COMMAND);
        }
      }
      finally { Application.logMessageReceived -= onLog; }
    }

    /// <summary>
    /// The active objects a click reaches, each by its name; the second and later of one name by
    /// the name and their place among them, as "World(Clone) #2".
    /// </summary>
    static (string label, GameObject go)[] clickables() {
      var all = UnityEngine.Object.FindObjectsOfType<GameObject>()
        .Where(g => g.GetComponents<IPointerClickHandler>().Any()).ToArray();
      return all.Select((g, i) => {
        var before = all.Take(i).Count(o => o.name == g.name);
        return (before == 0 ? g.name : $"{g.name} #{before + 1}", g);
      }).ToArray();
    }

    static void click(GameObject go) =>
      ExecuteEvents.Execute(go, new PointerEventData(null) { position = go.transform.position }, ExecuteEvents.pointerClickHandler);
  }
}
