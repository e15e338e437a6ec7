/*
 * When fired, goes through the groups yielded by the random extension and, for each prefab it
 * yields from a group, spawns a random number of copies at that group's transform or at this
 * object's pivot, optionally parented here.
 */
using AdvancedInspector;
using Code.events;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents
{
    [AddComponentMenu("")]
    class RandomSpawnSpecific : CodeEvent
    {
        [System.Serializable]
        struct SpecifiedObject
        {
            [NotNull, NonEmpty]
            public GameObject[] toSpawn;
            public int counToSpawnFrom, counToSpawnTo;
            public bool inObject;

            [Help(HelpType.Info, "If position is not set it will spawn on object pivot.")]
            public Transform position;
        };

        [NotNull, NonEmpty, SerializeField]
        private SpecifiedObject[] objects;

        public override void onEvent()
        {
            foreach (var obj in objects.random())
                foreach (var go in obj.toSpawn.random())
                {
                    // An integer Random.Range leaves out the upper bound: 1 to 3 gives one or two
                    // copies, and equal bounds give exactly that number.
                    var numberToSpawn = Random.Range(obj.counToSpawnFrom, obj.counToSpawnTo);
                    // The position is fixed per prefab, so all copies of that prefab start on one
                    // point.
                    var spawnPosition = obj.position ? 
                        obj.position.position : this.gameObject.transform.position;

                    for (int i = 0; i < numberToSpawn; i++)
                    {
                        var spawnedObject = Instantiate(go, spawnPosition, Quaternion.identity);

                        if (obj.inObject)
                            spawnedObject.transform.parent = gameObject.transform;
                    }
                }
        }
    }
}
