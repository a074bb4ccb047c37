/*
 * Places a sprite in depth using a PlaneProj projection. One frame after being enabled, it
 * projects its anchor's screen position into the world. It keeps its own x and y, takes the
 * projected z, and sets the sprite's sorting order from that depth.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;
using UnityEngine.PostProcessing;

[RequireComponent(typeof(SpriteRenderer))]
public class PlaneAnchor : MonoBehaviour
{
    [SerializeField]
    [AnchorRef(iconName = "Anchor", constrainOnX = true, hideForward = true, maxCount = 1)]
    public AnchorReference OffsetAnchor;

    [HideInInspector] [SerializeField]
    public SpriteRenderer _spriteRenderer;


    private void OnEnable()
    {
       StartCoroutine(InitNextUpdate());
    }

    IEnumerator InitNextUpdate()
    {
        // Runs once per enable, after the frame ends. Without a PlaneProj it logs an error and
        // leaves the position as it was.
        yield return new WaitForEndOfFrame();
        var planeProj = Singleton<PlaneProj>.Instance;
        if (!planeProj)
        {
            Debug.LogError("No plane proj");
            yield break;
        }
        Apply(planeProj);
    }

    public void Apply(PlaneProj planeProj)
    { 
        Vector3 pos = planeProj.ScreenToWorld(OffsetAnchor.ScreenPosition);
        Vector3 newPosition = new Vector3(transform.position.x, transform.position.y, pos.z);
        
        if (SpriteRenderer)
        {
            SpriteRenderer.sortingOrder = planeProj.GetSortingOrder(newPosition.z);
        }

        transform.position = newPosition;
    }

    /// <summary>
    /// Fetches and caches the renderer on first use. When none exists it logs an error, and Apply
    /// then skips the sorting order.
    /// </summary>
    public SpriteRenderer SpriteRenderer
    {
        get
        {
            if (!_spriteRenderer)
            {
                _spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
                if (!_spriteRenderer)
                {
                    Debug.LogError("No SpriteRendere found on " + name);
                }
            }

            return _spriteRenderer;
        }
    }
}
