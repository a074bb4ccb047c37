// Stand-in for UnityEngine.AI (NavMesh, NavMeshPath, NavMeshHit, NavMeshPathStatus, NavMeshData) and the NavMeshComponents
// package's NavMeshSurface: no nav mesh is built or searched. A path is the straight line [from, to] (PathComplete), a sampled
// position or closest edge is the given position; BuildNavMesh only gives the surface a (empty) navMeshData.
// The package's CollectObjects enum is the game's own (src/UnityEngine/AI/CollectObjects.cs), so the surface does not use it.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }

    public struct NavMeshHit
    {
        internal Vector3 m_Position;

        public Vector3 position { get => m_Position; set => m_Position = value; }
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];
        internal NavMeshPathStatus m_Status = NavMeshPathStatus.PathInvalid;

        public Vector3[] corners => (Vector3[])m_Corners.Clone();
        public NavMeshPathStatus status => m_Status;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.m_Corners = new[] { sourcePosition, targetPosition };
            path.m_Status = NavMeshPathStatus.PathComplete;
            return true;
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { m_Position = sourcePosition };
            return true;
        }

        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { m_Position = sourcePosition };
            return true;
        }
    }

    public sealed class NavMeshData : Object
    {
    }

    public class NavMeshSurface : MonoBehaviour
    {
        internal NavMeshData m_NavMeshData;

        public NavMeshData navMeshData { get => m_NavMeshData; set => m_NavMeshData = value; }

        public void BuildNavMesh()
        {
            m_NavMeshData = new NavMeshData { name = name };
        }
    }
}
