/*
 * When fired, spawns one prefab at each SpawnInfo point, drawing prefabs from a pool that is
 * reshuffled round after round so each prefab is used once per round. init creates the sequence
 * lazily, and the sequence is kept across firings, so each firing continues through the pool from
 * where the last one stopped.
 */
using System.Collections.Generic;
using System.Linq;
using Code.events;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents
{
    [AddComponentMenu("")]
    class RandomSpawnOnlyOnce : CodeEvent
    {
        [NotNull, NonEmpty, SerializeField]
        private GameObject[] objectPool;
        [SerializeField, NotNull]
        private SpawnInfo[] spawnTimes;

        /// <summary>
        /// Endless enumerator over reshuffled rounds of the pool; null until init runs.
        /// </summary>
        private IEnumerator<GameObject> randomized;

        public void init()
        {
            if (randomized == null)
                randomized =
                    shuffleRepeatedly(objectPool)
                    .GetEnumerator();
        }

        public override void onEvent()
        {
            init();
            foreach (var spawnInfo in spawnTimes)
            {
                spawn(spawnInfo);
            }
        }

        void spawn(SpawnInfo spawnInfo)
        {
            // The sequence has no end, so MoveNext yields another prefab rather than finishing.
            randomized.MoveNext();
            var currentObject = randomized.Current;

            var spawnedObject = Instantiate(currentObject, spawnInfo.position.position, Quaternion.identity);

            if (spawnInfo.inObject)
                spawnedObject.transform.parent = this.transform;
            if (spawnInfo.scaleObject)
                spawnedObject.transform.localScale = new Vector3(spawnInfo.scale, spawnInfo.scale, spawnInfo.scale);
        }

        /** Shuffle objects and return them infinitely. */
        static IEnumerable<A> shuffleRepeatedly<A>(ICollection<A> objects)
        {
            while (true)
            {
                // Each round shuffles a fresh copy, so the pool array keeps its order; a pool of
                // A, B, C might give B, C, A and then A, C, B.
                var shuffled = objects.ToList();
                shuffled.Shuffle();
                foreach (var obj in shuffled)
                {
                    yield return obj;
                }
            }
        }

        [System.Serializable]
        private struct SpawnInfo
        {
            public bool inObject;
            public bool scaleObject;
            public float scale;
            [NotNull]
            public Transform position;
        }
    }
}
