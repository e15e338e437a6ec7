/*
 * When fired, spawns copies of prefabs yielded from toSpawn by the random extension, each prefab a
 * random number of times, at the set transform or at this object's pivot. Copies can be parented
 * under this object and scaled evenly.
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
    class RandomSpawn : CodeEvent
    {
        [SerializeField] private int counToSpawnFrom = 1, counToSpawnTo = 1;

        [NotNull, NonEmpty, SerializeField]
        private GameObject[] toSpawn;
        [SerializeField]
        private bool scaleSpawnedObject;
        [AdvancedInspector.Inspect("scaleObject"), SerializeField]
        private float scaleTo = 1;
        [SerializeField]
        private bool inObject;
        [Help(HelpType.Info, "If position is not set it will spawn on object pivot."), SerializeField]
        private Transform position;

        public override void onEvent()
        {
            // Each prefab yielded gets its own count, so from 1 to 3 spawns one to three copies of
            // each.
            foreach (var go in toSpawn.random())
            {
                // Int ranges exclude their upper bound, so one is added to spawn up to the maximum.
                int toSpawnCount = Random.Range(counToSpawnFrom, counToSpawnTo + 1);
                for (int i = 0; i < toSpawnCount; i++)
                {
                    var spawnPosition = position ? position.position : this.gameObject.transform.position;
                    var spawnedObject = Instantiate(go, spawnPosition, Quaternion.identity);

                    // Assigning transform.parent keeps the copy's world position.
                    if (inObject)
                        spawnedObject.transform.parent = this.gameObject.transform;
                    // The scale replaces the prefab's own local scale instead of multiplying it.
                    if (scaleSpawnedObject)
                        spawnedObject.transform.localScale = new Vector3(scaleTo, scaleTo, scaleTo);
                }
            }
        }

        /// <summary>
        /// Predicate named by the Inspect attribute on scaleTo.
        /// </summary>
        private bool scaleObject() => scaleSpawnedObject;
    }
}
