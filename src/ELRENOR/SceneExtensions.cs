// Scene helpers.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ELRENOR
{
    public static class SceneExtensions
    {
        // Places every root object of the scene at the given position.
        public static void MoveRootObjectsTo(this Scene scene, Vector3 position)
        {
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                root.transform.position = position;
            }
        }
    }
}
