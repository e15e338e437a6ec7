/*
 * Runs a list of code events once, after a random delay. Each firing picks its own delay between
 * the two bounds and schedules the events through ASync.WithDelay on the chosen time scale.
 */
using AdvancedInspector;
using Code.events;
using com.beltelor.CalroRa.Concurrent;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents
{
    [AddComponentMenu("")]
    public sealed class CodeEventRandomDelayed : CodeEvent
    {
        [CreateDerived, SerializeField] CodeEvent[] codeEvents;
        [SerializeField] private float delaySecondsFrom;
        [SerializeField] private float delaySecondsTo;
        [SerializeField] private TimeScale timeScale = TimeScale.Realtime;

        [Help(HelpType.Info, "If not set, executes events after delay even if this object gets destroyed in the meantime."),
         SerializeField] private bool runOnSelf = true;

        public override void onEvent()
        {
            // Nothing is scheduled unless isSet holds for the event list.
            if (codeEvents.isSet())
            {
                // Float range, so any delay between the bounds can come out; 1 to 3 might give 2.4
                // seconds.
                var time = Random.Range(delaySecondsFrom, delaySecondsTo);
                ASync.WithDelay(time, () => codeEvents.invoke(), runOnSelf ? this : null, timeScale);
            }
        }
    }
}
