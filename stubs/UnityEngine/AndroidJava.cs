// Stand-in for Unity's bridge to the phone's Java side (AndroidJavaObject, AndroidJavaClass,
// AndroidJavaProxy). There is no Java here: `new AndroidJavaObject("a.b.C", args)` creates the C#
// stand-in that stubs/Java registers for that Java name with [JavaClass]; Call/Get (and the
// static forms on AndroidJavaClass) find its member of that name by reflection. Stand-ins get
// plain objects for AndroidJavaObject arguments and are wrapped back on the way out. A proxy is
// the C# side of a Java interface: Java calls it by method name, as Unity does.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  /// <summary>
  /// Registers a stand-in class of stubs/Java under its Java name.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class JavaClassAttribute : Attribute {
    public readonly string name;
    public JavaClassAttribute(string name) { this.name = name; }
  }

  public class AndroidJavaObject : IDisposable {
    /// <summary>
    /// The stand-in object (null for a class).
    /// </summary>
    internal object obj;
    internal Type type;

    internal AndroidJavaObject() { }

    public AndroidJavaObject(string className, params object[] args) {
      type = AndroidJava.classFor(className);
      var plain = AndroidJava.unwrap(args);
      var ctor = type.GetConstructors().FirstOrDefault(c => AndroidJava.fit(c, plain) != null)
        ?? throw new Exception($"java.lang.NoSuchMethodError: {className}.<init>");
      obj = ctor.Invoke(AndroidJava.fit(ctor, plain));
    }

    internal static AndroidJavaObject wrap(object o) =>
      o == null ? null : o as AndroidJavaObject ?? new AndroidJavaObject { obj = o, type = o.GetType() };

    public void Dispose() { }

    public void Call(string methodName, params object[] args) => AndroidJava.invoke(type, obj, methodName, args);
    public T Call<T>(string methodName, params object[] args) =>
      AndroidJava.convert<T>(AndroidJava.invoke(type, obj, methodName, args));
    public void CallStatic(string methodName, params object[] args) => AndroidJava.invoke(type, null, methodName, args);
    public T CallStatic<T>(string methodName, params object[] args) =>
      AndroidJava.convert<T>(AndroidJava.invoke(type, null, methodName, args));
    public T Get<T>(string fieldName) => AndroidJava.convert<T>(AndroidJava.get(type, obj, fieldName));
    public T GetStatic<T>(string fieldName) => AndroidJava.convert<T>(AndroidJava.get(type, null, fieldName));

    public override string ToString() => obj?.ToString() ?? type.Name;
  }

  public class AndroidJavaClass : AndroidJavaObject {
    public AndroidJavaClass(string className) { type = AndroidJava.classFor(className); }
  }

  /// <summary>
  /// C# implementation of a Java interface; Java calls Invoke with the method's name.
  /// </summary>
  public class AndroidJavaProxy {
    public readonly string javaInterface;
    public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }

    public virtual AndroidJavaObject Invoke(string methodName, object[] args) {
      var methods = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
        .Where(m => m.Name == methodName && m.DeclaringType != typeof(AndroidJavaProxy) && m.DeclaringType != typeof(object));
      var m = methods.FirstOrDefault(mi => mi.GetParameters().Length == (args?.Length ?? 0))
        ?? throw new Exception($"No method {methodName} with {args?.Length ?? 0} arguments on {GetType()} ({javaInterface})");
      var ps = m.GetParameters();
      var given = new object[ps.Length];
      for (var i = 0; i < ps.Length; i++)
        given[i] = ps[i].ParameterType == typeof(AndroidJavaObject) ? AndroidJavaObject.wrap(args[i]) : args[i];
      return AndroidJavaObject.wrap(m.Invoke(this, given));
    }

    public AndroidJavaObject Invoke(string methodName, params AndroidJavaObject[] javaArgs) =>
      Invoke(methodName, javaArgs.Select(a => a?.obj).ToArray());
  }

  static class AndroidJava {
    internal static Type classFor(string name) =>
      AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => {
        try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
      }).FirstOrDefault(t => t.GetCustomAttributes<JavaClassAttribute>().Any(a => a.name == name))
      ?? throw new Exception($"java.lang.ClassNotFoundException: {name}");

    internal static object[] unwrap(object[] args) =>
      (args ?? new object[] { null }).Select(a => a is AndroidJavaObject j ? j.obj : a).ToArray();

    /// <summary>
    /// The arguments as the member's parameters take them, or null if they do not fit.
    /// </summary>
    internal static object[] fit(MethodBase m, object[] args) {
      var ps = m.GetParameters();
      if (ps.Length != args.Length) return null;
      var given = new object[args.Length];
      for (var i = 0; i < ps.Length; i++) {
        var a = args[i];
        var pt = ps[i].ParameterType;
        if (a == null || pt.IsInstanceOfType(a)) given[i] = a;
        else if (pt.IsPrimitive && a is IConvertible && !(a is string)) given[i] = Convert.ChangeType(a, pt);
        else return null;
      }
      return given;
    }

    const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic;

    internal static object invoke(Type type, object obj, string name, object[] args) {
      var plain = unwrap(args);
      var methods = type.GetMethods(all | (obj == null ? BindingFlags.Static : BindingFlags.Instance)).Where(m => m.Name == name);
      var m = methods.FirstOrDefault(mi => fit(mi, plain) != null)
        ?? throw new Exception($"java.lang.NoSuchMethodError: {type.Name}.{name}");
      try { return m.Invoke(obj, fit(m, plain)); }
      catch (TargetInvocationException e) { throw e.InnerException ?? e; }
    }

    internal static object get(Type type, object obj, string name) {
      var flags = all | (obj == null ? BindingFlags.Static : BindingFlags.Instance);
      var f = type.GetField(name, flags);
      if (f != null) return f.GetValue(obj);
      return (type.GetProperty(name, flags) ?? throw new Exception($"java.lang.NoSuchFieldError: {name}")).GetValue(obj);
    }

    internal static T convert<T>(object o) {
      if (typeof(T) == typeof(AndroidJavaObject)) return (T) (object) AndroidJavaObject.wrap(o);
      if (typeof(T) == typeof(AndroidJavaObject[]) && o is Array arr)
        return (T) (object) arr.Cast<object>().Select(AndroidJavaObject.wrap).ToArray();
      if (o == null) return default;
      return o is T t ? t : (T) Convert.ChangeType(o, typeof(T));
    }
  }
}
