/*
 * Runs its list of code events when Unity destroys this component or its object, not when fired;
 * onEvent does nothing.
 */
using System.Diagnostics.CodeAnalysis;
using AdvancedInspector;
using Code.events;
using com.beltelor.CalroRa.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents
{
    [AddComponentMenu("")]
    class OnDestroyEvent : CodeEvent, IMB_OnDestroy
    {
        [CreateDerived, SerializeField] CodeEvent[] codeEvents;

        [SuppressMessage("ReSharper", "UseNullPropagation")]
        public void OnDestroy()
        {
            // Skipped when no list is assigned.
            if (codeEvents != null) codeEvents.invoke();
        }

        public override void onEvent() { }
    }
}
