/*
 * Contract for a step that draws gizmos at a given size, shows inspector UI, and may return a
 * nullable point.
 */
using UnityEngine;

namespace ELRENOR.DebugTools
{
    public interface IDebugHistoryStep
    {
        void OnDrawGizmos( float gizmoSize );
        void OnDrawGizmosSelected( float gizmoSize );
        void OnInspectorUI();

        Vector3? POI();
    }
}
