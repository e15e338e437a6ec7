// Stand-in for Unity's Transform: the overloads of LookAt and Rotate beside Object.cs's.
namespace UnityEngine {
  public partial class Transform {
    public void LookAt(Vector3 worldPosition, Vector3 worldUp) =>
      rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
    public void Rotate(float x, float y, float z, Space relativeTo) => Rotate(new Vector3(x, y, z), relativeTo);
  }
}
