/*
 * Scatters random decoration prefabs along a Ferr2D path once, in Awake. Path vertices are offset
 * by this object's position. For each segment between consecutive vertices, multipleSpawn walks
 * from the start toward the end in random steps between distanceMin and distanceMax and spawns one
 * object per step. Each spawned object is parented here with a random rotation and a uniform
 * scale. Its Z is pushed back in proportion to its scale, plus random jitter.
 */
using com.beltelor.CalroRa.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.Util {
  class ParalaxGOSpawner : MonoBehaviour, IMB_Awake {
    [SerializeField]
    private Ferr2D_Path pathToSpawnOn;
    [SerializeField]
    private GameObject[] objectPool;
    [SerializeField]
    private float spawnScaleFrom = 1;
    [SerializeField]
    private float spawnScaleTo = 3;
    [SerializeField]
    private float distanceMin = 2.5f;
    [SerializeField]
    private float distanceMax = 20;
    [SerializeField]
    private Vector3 randomRotationFrom;
    [SerializeField]
    private Vector3 randomRotationTo;
    [SerializeField]
    private float randomZoffsetTo = 2f;

    public void Awake() {

      var currentPoint = (Vector2)this.transform.position;

      // The first vertex only sets the start point, so n vertices give n−1 segments.
      bool first = true;
      foreach (var vert in pathToSpawnOn.pathVerts) {
        var endPath = getWorldPosition(new Vector2(vert.x, vert.y));
        if (first) {
          first = false;
        } else {
          multipleSpawn(currentPoint, endPath);
        }
        currentPoint = endPath;
      }
    }

    private void multipleSpawn(Vector2 currentPoint, Vector2 endPoint) {

      var distanceToSpawn = Random.Range(distanceMin, distanceMax);

      // A step is taken only while more than the chosen distance remains. For example, on a
      // 10-unit segment with steps of 4 then 7, one object spawns at 4 and the walk stops. The
      // next segment restarts from the exact vertex.
      while ((endPoint - currentPoint).magnitude > distanceToSpawn) {
        Vector2 position = getSpawnPosition(currentPoint, endPoint, distanceToSpawn);
        // getSpawnPosition returns only the offset along the segment, so it is added to the
        // current point here.
        position += currentPoint;
        spawn(position);
        currentPoint = position;
        distanceToSpawn = Random.Range(distanceMin, distanceMax);
      }
    }

    void spawn(Vector2 pos) {

      var go = Instantiate(objectPool[Random.Range(0, objectPool.Length)], pos, Quaternion.Euler(
                  Random.Range(randomRotationFrom.x, randomRotationTo.x),
                  Random.Range(randomRotationFrom.y, randomRotationTo.y),
                  Random.Range(randomRotationFrom.z, randomRotationTo.z)));
      // Setting the parent keeps the world position, and the local scale set below is relative to
      // this object.
      go.transform.parent = this.transform;
      var spawnScale = Random.Range(spawnScaleFrom, spawnScaleTo);
      go.transform.position = new Vector3(go.transform.position.x, go.transform.position.y,
          (this.transform.position.z + calculateZOffset(spawnScale)) +
          Random.Range(0f, randomZoffsetTo));

      go.transform.localScale = new Vector3(spawnScale, spawnScale, spawnScale);
    }

    private float calculateZOffset(float scale) {
      // Gives a linear value from 0 to 0.02, depending on where scale sits between spawnScaleFrom
      // and spawnScaleTo. For example, with a range of 1..3, a scale of 2 gives 0.01.
      return (scale - spawnScaleFrom) * (0.02f) / (spawnScaleTo - spawnScaleFrom);
    }

    private Vector2 getSpawnPosition(Vector2 curP, Vector2 endP, float distance) {
      return (endP - curP).normalized * distance;
    }

    private Vector2 getWorldPosition(Vector2 pos) {
      return new Vector2(this.transform.position.x + pos.x, this.transform.position.y + pos.y);
    }
  }
}
