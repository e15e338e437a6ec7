using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;

namespace com.beltelor.CalroRa.Components.DebugConsole {
  /// <summary>
  /// The developer console. Code registers its entries in onShow handlers; showing the console
  /// runs every handler anew, so the entries always reflect the current state.
  /// </summary>
  public class DConsole {
    public delegate void OnShow(DConsole dc);

    public static readonly DConsole instance = new DConsole();

    public event OnShow onShow;

    public struct Command {
      public readonly string cmdGroup, name;
      readonly Fn<object> run;

      public Command(string cmdGroup, string name, Fn<object> run) {
        this.cmdGroup = cmdGroup;
        this.name = name;
        this.run = run;
      }

      /// <summary>
      /// Runs the entry and logs what it gives back.
      /// </summary>
      public object invoke() {
        var result = run();
        if (Log.isInfo) Log.info($"[DConsole] {cmdGroup}/{name}: {result}");
        return result;
      }

      public override string ToString() => $"{cmdGroup}/{name}";
    }

    readonly List<Command> _commands = new List<Command>();
    /// <summary>
    /// The entries the console shows.
    /// </summary>
    public IReadOnlyList<Command> commands => _commands;

    public DConsoleRegistrar registrarFor(string prefix) => new DConsoleRegistrar(this, prefix);

    public void show() {
      _commands.Clear();
      onShow?.Invoke(this);
    }

    internal void add(Command command) => _commands.Add(command);

    /// <summary>
    /// Both values, for entries registered once per value.
    /// </summary>
    public static readonly bool[] bools = { true, false };

    /// <summary>
    /// An entry per value that adds it to or removes it from the set.
    /// </summary>
    public void registerHashSet<A>(string name, Ref<ImmutableHashSet<A>> set, IEnumerable<A> values) {
      var r = registrarFor(name);
      foreach (var a in values) r.register($"{a}", () => set.value = set.value.Contains(a) ? set.value.Remove(a) : set.value.Add(a));
    }

    /// <summary>
    /// Taps on a grid of screen regions, numbered in reading order from the top left; when the
    /// taps give the sequence the console shows and the observable pushes. A wrong tap starts over.
    /// </summary>
    public struct DebugSequenceMouseData {
      public readonly int width, height;
      public readonly ImmutableList<int> sequence;

      public DebugSequenceMouseData(int width, int height, ImmutableList<int> sequence) {
        this.width = width;
        this.height = height;
        this.sequence = sequence;
      }

      public int regionAt(Vector3 pos) =>
        Mathf.Clamp((int) ((Screen.height - pos.y) / Screen.height * height), 0, height - 1) * width
        + Mathf.Clamp((int) (pos.x / Screen.width * width), 0, width - 1);
    }

    public static IObservable<Unit> registerDebugSequence(DebugSequenceMouseData data) {
      var go = new GameObject("DConsole debug sequence");
      Object.DontDestroyOnLoad(go);
      return go.AddComponent<DebugSequence>().init(data);
    }

    class DebugSequence : MonoBehaviour {
      readonly Subject<Unit> invoked = new Subject<Unit>();
      DebugSequenceMouseData data;
      int matched;

      public IObservable<Unit> init(DebugSequenceMouseData data) {
        this.data = data;
        return invoked;
      }

      void Update() {
        if (!Input.GetMouseButtonDown(0)) return;
        var region = data.regionAt(Input.mousePosition);
        matched = region == data.sequence[matched] ? matched + 1 : region == data.sequence[0] ? 1 : 0;
        if (matched < data.sequence.Count) return;
        matched = 0;
        instance.show();
        invoked.push(F.unit);
      }
    }
  }

  public struct DConsoleRegistrar {
    internal readonly DConsole console;
    internal readonly string commandGroup;

    public DConsoleRegistrar(DConsole console, string commandGroup) {
      this.console = console;
      this.commandGroup = commandGroup;
    }

    public void register<A>(string name, Fn<A> run) =>
      console.add(new DConsole.Command(commandGroup, name, () => run()));

    public void registerToggle(string name, Ref<bool> r) => this.registerToggle(name, () => r.value, v => r.value = v);
    public void registerToggle(string name, IRxRef<bool> r) => this.registerToggle(name, () => r.value, v => r.value = v);

    /// <summary>
    /// An entry that runs only on its nth use in a row; each use before gives the count left.
    /// </summary>
    public void registerCountdown(string name, int times, System.Action run) {
      var left = times;
      register(name, () => {
        if (--left > 0) return $"{left} more";
        left = times;
        run();
        return "done";
      });
    }
  }
}
