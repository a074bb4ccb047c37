/*
 * Wraps an Anchor with an id and a display color, so callers can read its first point's world and
 * screen positions, index its points, or find the nearest and farthest points. Add creates the
 * Anchor on the first point, passing the field name, this reference and the owner to
 * Anchor.Create. ScreenPosition, WorldPosition and WorldDirection return zero when there is no
 * anchor or it has no points, while the lookup methods pass straight through to the Anchor.
 */
using System.Linq;
using ELRENOR;
using UnityEngine;

[System.Serializable]
public class AnchorReference
{
    [SerializeField]
    private Anchor anchor;
    [SerializeField]
    public string id;
    [SerializeField]
    public Color color;

    public AnchorPoint this[int index] => anchor[index];

    public Anchor GetAnchor()
    {
        return anchor;
    }

    public void SetAnchor(Anchor a, string identity)
    {
        anchor = a;
        id = identity;
    }

    public AnchorReference(string name)
    {
        id = name;
        color = DefaultColor;
    }

    public Color DefaultColor
    {
        get
        {
            // Each of the three low bytes of the id's hash sets one channel, scaled into the range
            // .25 to just under 1. For example, a low byte of 0x80 gives blue = .25 + .75 *
            // 128/256 = .625. Alpha is always .75.
            int t    = id.GetHashCode();
            return new Color(.25f +.75f *((t&0x00ff0000)>>16)/256f,
                             .25f +.75f *((t&0x0000ff00)>>8 )/256f,
                             .25f +.75f *((t&0x000000ff)>>0 )/256f,
                             .75f);
        }
    }

    /// <summary>
    /// Returns the first point, or null when the anchor is missing or has no points. The
    /// ScreenOffset setter relies on this conversion.
    /// </summary>
    public static implicit operator AnchorPoint(AnchorReference reference)
    {
        if(reference.anchor && reference.anchor.Count > 0)
            return reference.anchor[0];
        return null;
    }

    public Vector2 ScreenOffset
    {
        get
        {
            if(anchor.Count <= 0)
                return Vector2.zero;
            return anchor.points[0].ScreenOffset;
        }
        set => ((AnchorPoint)this).ScreenOffset = value;
    }
    public Vector2 ScreenPosition
    {
        get
        {
            if(!anchor || anchor.Count <= 0)
                return Vector2.zero;
            return anchor.points[0].ScreenPosition;
        }
    }
    public Vector3 WorldPosition => anchor && anchor.Count > 0 ? anchor[0].WorldPosition : Vector3.zero;
    public Vector3 WorldDirection => anchor && anchor.Count > 0 ? anchor[0].WorldDirection : Vector3.zero;

    public int Length => anchor == null  ? 0 : anchor.Count;

    public int maxCount
    {
        get => anchor == null ? 0 : anchor.maxCount;
        set
        {
            if(anchor != null)
                anchor.maxCount = value;
        }
    }

    public int Count => anchor == null ? 0 : anchor.Count;

    /// <summary>
    /// Wraps the index over the point count, so index 7 with 3 points gives point 1. The anchor
    /// needs at least one point.
    /// </summary>
    public AnchorPoint Modulo(int index)
    {
        return anchor[index % anchor.Count];
    }

    public AnchorPoint NearestNavmeshPoint(CharacterBehaviour character)
    {
        return anchor.NearestNavmeshPoint(character);
    }

    /// <summary>
    /// The first call creates the Anchor and resets the color from the id. Later calls only append
    /// the point.
    /// </summary>
    public void Add(MonoBehaviour owner, AnchorPoint point, string fieldName)
    {
        if(anchor == null)
        {
            anchor = Anchor.Create(fieldName, this, owner);
            color = DefaultColor;
        }

        anchor.Add(point);
    }

    /// <summary>
    /// The field keeps the destroyed object, but Unity's null comparison treats it as null, so the
    /// next Add creates a new Anchor.
    /// </summary>
    public void RemoveAnchor()
    {
        if(anchor != null)
            Object.DestroyImmediate(anchor);
    }

    public AnchorPoint NearestWorldPoint(Vector3 position)
    {
        return anchor.NearestWorldPoint(position);
    }

    public AnchorPoint FarthestNavmeshPoint(CharacterBehaviour character)
    {
        return anchor.FarthestNavmeshPoint(character);
    }

    public override string ToString()
    {
        return "W " + WorldPosition + " S " + ScreenPosition;
    }
}
