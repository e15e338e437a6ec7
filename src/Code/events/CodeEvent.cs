/*
 * Base components for event actions set up in the inspector. When the component is reset in the
 * editor, each serializable field whose type can be a Unity component is filled from a component
 * of that type on the same GameObject. Subclasses implement onEvent, with or without a GameObject
 * argument.
 */
using AdvancedInspector;
using com.beltelor.CalroRa.Extensions;
using UnityEngine;

namespace Code.events {
  public abstract class CodeEventBase : ComponentMonoBehaviour {
    protected override void Reset() {
      base.Reset();
      setDefaultValuesForReferences();
    }

    void setDefaultValuesForReferences() {
      foreach (var field in GetType().getAllFields()) {
        if (!field.isSerializable()) continue;

        var type = field.FieldType;
        if (!type.canBeUnityComponent()) continue;

        var component = GetComponent(type);
        // A field with no matching component keeps its current value.
        if (component) {
          field.SetValue(this, component);  
        }
      }
    }
  }

  public abstract class CodeEvent : CodeEventBase {
    public abstract void onEvent();
  }
  
  public abstract class CodeEventGameObject : CodeEventBase {
    public abstract void onEvent(GameObject go);
  }
}
