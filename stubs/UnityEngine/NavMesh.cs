// Stand-in for Unity's UnityEngine.AI navigation: the whole ground plane y = 0 is one walkable NavMesh.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathInvalid = 2 }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public sealed class NavMeshPath
    {
        private Vector3[] m_Corners = new Vector3[0];
        public Vector3[] corners => (Vector3[])m_Corners.Clone();
        public NavMeshPathStatus status { get; private set; } = NavMeshPathStatus.PathInvalid;

        internal void Set(Vector3[] points, NavMeshPathStatus pathStatus) { m_Corners = points; status = pathStatus; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // The nearest NavMesh point is straight below or above on y = 0; found when that is within maxDistance.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = OnGround(sourcePosition) };
            return (areaMask & 1) != 0 && Mathf.Abs(sourcePosition.y) <= maxDistance;
        }

        // The plane has no obstacles: the path runs straight from start to end.
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            if ((areaMask & 1) == 0) { path.Set(new Vector3[0], NavMeshPathStatus.PathInvalid); return false; }
            path.Set(new[] { OnGround(sourcePosition), OnGround(targetPosition) }, NavMeshPathStatus.PathComplete);
            return true;
        }

        private static Vector3 OnGround(Vector3 p) => new Vector3(p.x, 0, p.z);
    }
}
