// Stand-in for the Advanced Inspector editor package: its attributes only describe how the
// inspector draws a field, so here they carry nothing. ComponentMonoBehaviour is its base for
// components created inside another component's field ([CreateDerived]).
using System;
using UnityEngine;

namespace AdvancedInspector {
  public enum HelpType { None, Info, Warning, Error }
  public enum TextFieldType { Standard, Password, Area, Tag, File, Folder }
  public enum InspectorLevel { Basic, Advanced, Debug }

  [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
  public abstract class InspectorAttribute : Attribute { }

  public sealed class AdvancedInspectorAttribute : InspectorAttribute {
    public AdvancedInspectorAttribute(bool inspectDefaultItems = false) { }
  }
  public sealed class CreateDerivedAttribute : InspectorAttribute { }
  public sealed class ReadOnlyAttribute : InspectorAttribute { }
  public sealed class HelpAttribute : InspectorAttribute {
    public HelpAttribute(string methodName) { }
    public HelpAttribute(HelpType type, string message) { }
  }
  public sealed class InspectAttribute : InspectorAttribute {
    public InspectAttribute() { }
    public InspectAttribute(string methodName) { }
    public InspectAttribute(InspectorLevel level) { }
  }
  public sealed class GroupAttribute : InspectorAttribute {
    public GroupAttribute(string name) { }
    public string Description { get; set; }
  }
  public sealed class TextFieldAttribute : InspectorAttribute {
    public TextFieldAttribute(TextFieldType type) { }
  }
  public sealed class ExpandableAttribute : InspectorAttribute {
    public ExpandableAttribute(bool expandable = true, bool drawTexture = false) { }
    public bool AlwaysExpanded { get; set; }
  }
  public sealed class CollectionAttribute : InspectorAttribute {
    public bool AlwaysExpanded { get; set; }
  }
  public sealed class DisplayAsParentAttribute : InspectorAttribute {
    public DisplayAsParentAttribute(bool allowEdit = true) { }
  }
  public sealed class RangeValueAttribute : InspectorAttribute {
    public RangeValueAttribute(float min, float max) { }
  }

  public abstract class ComponentMonoBehaviour : MonoBehaviour {
    /// <summary>
    /// The inspector calls it when the component is added or reset.
    /// </summary>
    protected virtual void Reset() { }
  }

  /// <summary>
  /// A message a [Help(method)] method gives the inspector to show.
  /// </summary>
  public class HelpItem {
    public readonly HelpType type;
    public readonly string message;
    public HelpItem(HelpType type, string message) { this.type = type; this.message = message; }
  }

  /// <summary>
  /// A label the inspector shows for a member.
  /// </summary>
  public class Description {
    public readonly string name;
    public Description(string name) { this.name = name; }
  }
}
