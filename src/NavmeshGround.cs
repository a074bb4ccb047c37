/*
 * Rebuilds this object's NavMeshSurface whenever the location layout changes, after regenerating
 * each ProjectedNavmesh in the same scene.
 */
using UnityEngine;
using UnityEngine.AI;
using ELRENOR;
using Sirenix.OdinInspector;

[RequireComponent(typeof(NavMeshSurface))]
public class NavmeshGround : MonoBehaviour {
    [OnValueChanged("UpdateSurface", false), SerializeField]
    private Vector3 _surfaceSize = new Vector3(30f, 30f, 50f);

    [OnValueChanged("UpdateSurface", false), SerializeField]
    private Vector3 _surfaceCenter = new Vector3(0f, 0f, 0f);

    void Awake() {
        using (GameEventSystem.Context(this)) {
            GameEventSystem.Events.locationLayoutModified.AddListener(
                InGameRegenerateProjectionsAndBuildNavmesh
            );
        }
    }

    void OnDestroy() {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public void InGameRegenerateProjectionsAndBuildNavmesh() {
        NavMeshSurface navmeshSurface = GetComponent<NavMeshSurface>();

        ForEach<ProjectedNavmesh>.Do(n => {
            // Projections in other loaded scenes are skipped, so only this scene's layout is
            // regenerated.
            if (n.gameObject.scene != gameObject.scene) return;
            n.GenerateNavMesh(null, null);
        });

        // Built last so the bake sees the freshly regenerated projections.
        navmeshSurface.BuildNavMesh();
    }
}
