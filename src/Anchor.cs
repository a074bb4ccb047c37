/*
 * Keeps a list of anchor points for one field of another component, found by reflection, and keeps
 * each point's screen, world and navmesh positions in step with this object's transform.
 * BindReference reads the named field from the owner and copies the icon, facing, axis, navmesh
 * and count settings from the field's AnchorRefAttribute, or uses open defaults when the field has
 * none. InitAnchorPoints projects every point again from the transform through the PlaneProj
 * singleton. It runs on Awake, OnEnable and OnValidate, after Add and Remove, and whenever the
 * ratio-changed or level-loaded events fire. Queries then pick a point by navmesh path length or
 * by straight world distance.
 */
using System.Collections.Generic;
using ELRENOR;
using ELRENOR.Core;
using static ELRENOR.GameEventSystem;
using UnityEngine;
using UnityEngine.AI;
using System.Reflection;
using UnityEngine.Events;
public class Anchor : MonoBehaviour
{
    [AnchorPoint(label = " ")]
    [SerializeField]
    public List<AnchorPoint> points;
    /// <summary>
    /// Name of the field that BindReference looks up on owner by reflection; when that field has
    /// AnchorRefAttribute, the name is also written into the reference's id.
    /// </summary>
    [SerializeField] private string ownerField; //Field Name
    [SerializeField] private MonoBehaviour owner; // Component Conteinig AnchorReference Field
    [SerializeField] private string iconName;

    public bool hideForward { get; private set; }
    public bool constrainOnX { get; private set; }
    public bool mustBeOnNavmesh { get; private set; }
    /// <summary>
    /// Set by BindReference to the attribute's maxCount, or to int.MaxValue when the field has no
    /// attribute; Add throws once Count reaches it.
    /// </summary>
    public int maxCount { get; set; }
    
    /// <summary>
    /// Cached value of the owner's field; Reference binds it lazily and it stays null while owner
    /// is unset.
    /// </summary>
    AnchorReference reference;
    
    public AnchorPoint this[int index]
    {
        // Gives null, not an exception, when there is no list or InRange rejects the index.
        get { return points != null && points.InRange(index) ? points[index] : null; }
    }
    public AnchorReference Reference
    {
        get { return reference ?? BindReference(); }
    }
    public int Count => points?.Count ?? 0;

    public void Add(AnchorPoint point)
    {
        // The cap is checked before adding, so with maxCount 3 and three points a further Add
        // throws and the list keeps three entries.
        if (Count == maxCount)
        {
            throw new System.IndexOutOfRangeException("No more than " + maxCount + "anchors allowed");
        }
        points = points ?? new List<AnchorPoint>();
        points.Add(point);
        // Projects again right away so the new point has positions before the next event.
        InitAnchorPoints();
    }

    public void Remove(int index)
    {
        // Out-of-range indices, negative or past the end, are ignored without an error.
        if (index < 0) return;
        if (index >= Count) return;
        points.RemoveAt(index);
        InitAnchorPoints();
    }

    void OnValidate()
    {
        // Without an owner nothing is bound or projected, and hideFlags is left as it is.
        if (!owner) return;
        BindReference();
        InitAnchorPoints();
        hideFlags = HideFlags.None;
    }
    AnchorReference BindReference()
    {
        if (!owner) return null;
        var type = owner.GetType();
        var bindFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        // Searches public and non-public instance fields by the stored name.
        var field = type.GetField(ownerField, bindFlags);
        reference = field.GetValue(owner) as AnchorReference;
        var refAttributes = field.GetCustomAttributes(typeof(AnchorRefAttribute), false);
        var refAttribute = refAttributes.Length > 0 ? refAttributes[0] as AnchorRefAttribute : null;
        if (refAttribute != null)
        {
            iconName = refAttribute.GetIconName(owner);
            hideForward = refAttribute.hideForward;
            constrainOnX = refAttribute.constrainOnX;
            mustBeOnNavmesh = refAttribute.mustBeOnNavmesh;
            maxCount = refAttribute.maxCount;
            // Keeps the reference's id equal to the field name it was read from.
            if (reference.id != ownerField) reference.id = ownerField;
        }
        else
        {
            // No attribute on the field means no limits: default icon, forward shown, no axis or
            // navmesh rule and an unbounded count.
            iconName = "default";
            hideForward = false;
            constrainOnX = false;
            mustBeOnNavmesh = false;
            maxCount = int.MaxValue;
        }
        return reference;
    }
    public static Anchor Create(string fieldName, AnchorReference anchorReference, MonoBehaviour owner)
    {
        // The anchor goes on the owner's GameObject; BindReference then replaces the passed
        // reference with the value read from the named field.
        var anchor = owner.gameObject.AddComponent<Anchor>();
        anchor.ownerField = fieldName;
        anchor.reference = anchorReference;
        anchor.owner = owner;
        anchor.BindReference();
        return anchor;
    }
    private void Awake()
    {
        BindReference();
        InitAnchorPoints();
    }

    void OnEnable()
    {
        // Both listeners are tied to this component so OnDisable's UnregisterFromAllEvents removes
        // them; the level-loaded lambda discards its argument.
        Events.ratioChanged.AddListener(InitAnchorPoints, this);
        Events.levelLoaded.AddListener((l) => InitAnchorPoints(), this);
        BindReference();
        InitAnchorPoints();
    }

    public void InitAnchorPoints()
    {
        if (points == null || points.Count == 0)
        {
            return;
        }

        // Without a PlaneProj instance the points keep whatever positions they already had.
        var proj = Singleton<PlaneProj>.Instance;
        if (!proj)
        {
            return;
        }
        // The cast drops z; the result is used as the base screen position, and each point's
        // offset is added to it.
        var basePosition = (Vector2)transform.position;
        for (int i = points.Count - 1; i >= 0; i--)
        {
            points[i].Initialize(basePosition, proj);
        }
    }

    void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    static AnchorHandleSettings _s;
    static AnchorHandleSettings settings => _s ?? (_s = AnchorHandleSettings.GetSettings());
    
    public static string forbiddenIcon => "noPath";

    /// <summary>
    /// Returns the nearest anchor point to the character that's on the navmesh. If no anchor point is on the navmesh, returns null.
    /// </summary>
    public AnchorPoint NearestNavmeshPoint(CharacterBehaviour character)
    {
        return ConditionalNavmeshPoint(character, (best, current) => best > current);
    }

    /// <summary>
    /// Returns the furthest away anchor point to the character that's on the navmesh. If no anchor point is on the navmesh, returns null.
    /// </summary>
    public AnchorPoint FarthestNavmeshPoint(CharacterBehaviour character)
    {
        return ConditionalNavmeshPoint(character, (best, current) => best < current);
    }

    /// <summary>
    /// Returns true when the current path length should replace the best one so far.
    /// </summary>
    private delegate bool SelectionDelegate(float bestValue, float currentValue);

    private AnchorPoint ConditionalNavmeshPoint(CharacterBehaviour character, SelectionDelegate d)
    {
        if (points == null || points.Count == 0)
        {
            return null;
        }

        // The character is mapped into navmesh space the same way the points are, so paths are
        // computed between comparable positions.
        var characterPosition = Singleton<PlaneProj>.Instance.WorldToNavmesh(character.transformCached.position);

        float? best = null;
        AnchorPoint chosenPoint = null;

        for (int i = 0; i < points.Count; i++)
        {
            var point = points[i];
            var navMeshPosition = point.NavMeshPosition;
            var path = new NavMeshPath();
            // Only complete paths count; partial or failed paths skip the point, so the result is
            // null when no point is reachable.
            if (NavMesh.CalculatePath(characterPosition, navMeshPosition, NavMesh.AllAreas, path) && path.status == NavMeshPathStatus.PathComplete)
            {
                var length = path.GetLength(characterPosition);
                // The first reachable point is always taken and later ones replace it only when d
                // returns true, so ties keep the earlier point: with lengths 5, 3, 3, Nearest
                // picks index 1 and Farthest picks index 0.
                if (!best.HasValue || d(best.Value, length))
                {
                    best = length;
                    chosenPoint = point;
                }
            }
        }
        return chosenPoint;
    }

    public AnchorPoint NearestWorldPoint(Vector3 position)
    {
        if (points == null || points.Count == 0)
        {
            return null;
        }
        // Starting from the first point means a point is still returned even if no distance beats
        // float.MaxValue.
        var nearest = points[0];
        var nearestDistance = float.MaxValue;
        // The loop runs backwards with a strict comparison, so among equal distances the highest
        // index wins: distances 2, 2 return index 1.
        for (var i = points.Count - 1; i >= 0; i--)
        {
            // WorldPosition is zero until the point has been initialised, so points that were
            // never projected are measured from the origin.
            var distance = Vector3.Distance(points[i].WorldPosition, position);
            if (distance < nearestDistance)
            {
                nearest = points[i];
                nearestDistance = distance;
            }
        }

        return nearest;
    }
}
