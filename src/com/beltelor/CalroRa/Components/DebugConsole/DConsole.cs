using System.Collections.Generic;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;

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

      /// <summary>Runs the entry and logs what it gives back.</summary>
      public object invoke() {
        var result = run();
        if (Log.isInfo) Log.info($"[DConsole] {cmdGroup}/{name}: {result}");
        return result;
      }

      public override string ToString() => $"{cmdGroup}/{name}";
    }

    readonly List<Command> _commands = new List<Command>();
    /// <summary>The entries the console shows.</summary>
    public IReadOnlyList<Command> commands => _commands;

    public DConsoleRegistrar registrarFor(string prefix) => new DConsoleRegistrar(this, prefix);

    public void show() {
      _commands.Clear();
      onShow?.Invoke(this);
    }

    internal void add(Command command) => _commands.Add(command);

    /// <summary>Both values, for entries registered once per value.</summary>
    public static readonly bool[] bools = { true, false };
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

    public void register(string name, System.Action run) =>
      console.add(new DConsole.Command(commandGroup, name, () => { run(); return F.unit; }));
  }
}
