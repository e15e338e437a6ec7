using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace com.beltelor.CalroRa.Extensions {
  public static partial class TypeExts {
    /// <summary>
    /// Instance fields of the type and of all its base types, private ones included.
    /// </summary>
    public static IEnumerable<FieldInfo> getAllFields(this Type type) {
      for (var t = type; t != null; t = t.BaseType)
        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          yield return f;
    }

    /// <summary>
    /// Whether a value of this type could be a component: a Component itself, or an interface a component may implement.
    /// </summary>
    public static bool canBeUnityComponent(this Type type) =>
      type.IsInterface || typeof(Component).IsAssignableFrom(type);

    /// <summary>
    /// What Unity serializes: public or [SerializeField], and not [NonSerialized].
    /// </summary>
    public static bool isSerializable(this FieldInfo field) =>
      !field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField), true));
  }
}
