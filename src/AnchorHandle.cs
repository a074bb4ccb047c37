/*
 * Defines AnchorPoint, a serialized screen offset and facing direction. Its screen, world and
 * navmesh positions are computed from a base screen position through PlaneProj and cached.
 * Initialize fills the three positions in order, and the ScreenOffset setter shifts the cached
 * ones when the offset changes. AnchorHandleSettings is also declared here; its GetSettings
 * returns null.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;


[System.Serializable]
public class AnchorPoint
{
    /// <summary>
    /// Lets data saved under the old field name "position" load into screenOffset.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAs("position")]
    [SerializeField] protected Vector2 screenOffset;
    [SerializeField] private Vector2 forward;

    /// <summary>
    /// Cached positions stay null until Initialize runs; the position getters return zero until
    /// then.
    /// </summary>
    protected Vector3? worldPos;
    protected Vector3? navMeshPos;
    protected Vector2? screenPos;

    /// <summary>
    /// Maps screen x and y onto world x and z; unlike ScreenDirection, a zero forward gives a zero
    /// vector here.
    /// </summary>
    public Vector3 WorldDirection => new Vector3(forward.x, 0, forward.y);
    public Vector2 ScreenDirection
    {
        get
        {
            // A zero forward is replaced by down on read and stored, so this getter never returns
            // the zero vector.
            if (forward == Vector2.zero)
            {
                forward = Vector2.down;
            }
            return forward;
        }
        set { forward = value; }
    }
    public Vector3 NavMeshDirection => new Vector3(forward.x, 0, forward.y);

    public AnchorPoint()
    {
        screenOffset = new Vector2(0, -0.25f);
        forward = Vector2.down;
    }

    /// <summary>
    /// Copies only the offset and the facing; the copy's cached positions start out null.
    /// </summary>
    public AnchorPoint(AnchorPoint other)
    {
        screenOffset = other.screenOffset;
        forward = other.forward;
    }

    public Vector2 ScreenOffset
    {
        get
        {
            return screenOffset;
        }
        set
        {
            // Example: moving the offset from (0,-0.25) to (0,-0.5) shifts the cached screen
            // position by (0,-0.25), then world and navmesh are projected again from it. Before
            // Initialize, screenPos stays null and nothing else changes.
            var diff = value - screenOffset;
            screenOffset = value;
            screenPos = screenPos + diff;
            var proj = Singleton<PlaneProj>.Instance;
            if (screenPos.HasValue)
            {
                worldPos = proj.ScreenToWorld(screenPos.Value);
            }
            if (worldPos.HasValue)
            {
                navMeshPos = proj.WorldToNavmesh(worldPos.Value);
            }
        }
    }

    public void Initialize(Vector2 baseScreenPosition, PlaneProj planeProj)
    {
        // The order matters: each step reads the value set by the step before it.
        ScreenPosition = baseScreenPosition + screenOffset;
        WorldPosition = planeProj.ScreenToWorld(ScreenPosition);
        NavMeshPosition = planeProj.WorldToNavmesh(WorldPosition);
    }

    public Vector3 WorldPosition
    {
        get
        {
            return worldPos.HasValue ? worldPos.Value : Vector3.zero;
        }
        protected set
        {
            worldPos = value;
        }
    }
    public Vector3 NavMeshPosition
    {
        get
        {
            return navMeshPos.HasValue ? navMeshPos.Value : Vector3.zero;
        }
        protected set
        {
            navMeshPos = value;
        }
    }
    public Vector2 ScreenPosition
    {
        get
        {
            return screenPos.HasValue ? screenPos.Value : (Vector2)Vector3.zero;
        }
        protected set
        {
            screenPos = value;
        }
    }
}



public class AnchorHandleSettings
{
    public static AnchorHandleSettings GetSettings()
    {
        return null;
    }
}
