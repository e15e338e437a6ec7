using System;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Components.DebugConsole {
  /// <summary>
  /// Gives the object a command acts on, if there is one now.
  /// </summary>
  public delegate Option<A> HasObjFn<A>();

  /// <summary>
  /// The command forms the ad networks' console entries take.
  /// </summary>
  public static class DConsoleRegistrarExts {
    public static void register(this DConsoleRegistrar r, string name, Action run) =>
      r.register(name, () => { run(); return F.unit; });

    /// <summary>
    /// Runs on the object when there is one; says so when there is none.
    /// </summary>
    public static void register<A>(this DConsoleRegistrar r, string name, HasObjFn<A> obj, Act<A> run) =>
      r.register(name, () => obj().fold("no object", a => { run(a); return "done"; }));

    public static void register<A, B>(this DConsoleRegistrar r, string name, HasObjFn<A> obj, Fn<A, B> run) =>
      r.register(name, () => obj().map(run));

    /// <summary>
    /// Two commands, one setting the value on and one off; each shows the value after.
    /// </summary>
    public static void registerToggle(this DConsoleRegistrar r, string name, Fn<bool> get, Act<bool> set) {
      foreach (var v in DConsole.bools)
        r.register($"{name}={v}", () => { set(v); return get(); });
    }

    public static DConsoleRegistrar subRegistrarFor(this DConsoleRegistrar r, string name) =>
      r.console.registrarFor($"{r.commandGroup}/{name}");
  }
}
