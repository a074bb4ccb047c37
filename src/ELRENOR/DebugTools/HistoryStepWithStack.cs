/*
 * Abstract IDebugHistoryStep base that leaves gizmo drawing, inspector UI and an optional point of
 * interest (a nullable Vector3) to subclasses.
 */
using UnityEngine;

namespace ELRENOR.DebugTools
{
    public abstract class HistoryStepWithStack : IDebugHistoryStep
    {
        public abstract void OnDrawGizmos(float gizmoSize);
        public abstract void OnDrawGizmosSelected(float gizmoSize);
        public abstract void OnInspectorUI();
        public abstract Vector3? POI();
    }
    
}
