/*
 * Keeps a set of cameras on one shared orthographic size and places the group at the current
 * level's camera offset. The base size comes from the ApplicationParameters ratio entry nearest to
 * the screen's aspect ratio. It is recomputed on enable, at the start of a shift, when the shop
 * opens and when the loading screen closes; closing the loading screen also clears the mask.
 * SetZoom scales that base by the reciprocal of the zoom factor, and SetOrthographicSize replaces
 * the base and clears SetZoom's cache.
 */
using ELRENOR;
using static ELRENOR.GameEventSystem;
using UnityEngine;
using UnityEngine.UI;

public class CameraGroup : ELRENORMono
{
    [SerializeField]
    private Camera[] cameras;

    /// <summary>
    /// Holds the reciprocal of the last applied zoom factor, or -1 after the base size was set, so
    /// that repeated SetZoom calls with the same factor do nothing.
    /// </summary>
    private float previousZoomFactor = -1;
    private float orthographicSize;

    [SerializeField]
    private Image cameraMask;

    private void OnEnable()
    {
        ResetBaseOrthographicSizeAndZoom();
        Events.startOfShift.AddListener(OnStartOfShift, this);
        Events.openShop.AddListener(OnShopOpen, this);
        Events.requestCloseLoadingScreen.AddListener(OnCloseLoadingScreen, this);
    }

    private void OnShopOpen()
    {
        ResetBaseOrthographicSizeAndZoom();
    }

    private void OnCloseLoadingScreen()
    {
        ResetBaseOrthographicSizeAndZoom();
        SetMaskColor(Color.clear);
    }

    private void OnDisable()
    {
        ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void OnStartOfShift(LevelComposition arg0)
    {
        ResetBaseOrthographicSizeAndZoom();
    }

    public void ResetBaseOrthographicSizeAndZoom()
    {
        // Example: a 1920 by 1080 screen gives about 1.78, and the cameraZoom of the nearest ratio
        // entry becomes the base size.
        float screenRatio = (float)Screen.width / Screen.height;

        orthographicSize = ApplicationParameters.Instance.NearestRatio(screenRatio).cameraZoom;

        SetOrthographicSize(orthographicSize);

        Vector2 offset = Vector2.zero;
        // Without a LevelScheduler instance, or without a current level, the group is moved back
        // to the origin.
        if(Singleton<LevelScheduler>.Instance != null)
        {
            offset = Singleton<LevelScheduler>.Instance.CurrentLevel?.CameraOffset ?? Vector2.zero;
        }

        SetPosition(offset);
    }

    /// <summary>
    /// Example: a zoom factor of 2 with a base size of 5 sets every camera to 2.5. A zero factor or
    /// base makes one retry after recomputing the base, with allowRetry false so recursion stops
    /// there; a zero factor still fails and logs an error.
    /// </summary>
    public void SetZoom(float zoomFactor, bool allowRetry = true)
    {
        if(zoomFactor.IsZero() || orthographicSize.IsZero())
        {
            if(allowRetry)
            {
                ResetBaseOrthographicSizeAndZoom();
                SetZoom(zoomFactor, false);
            }
            else
            {
                Debug.LogError("Trying to set orthographic size to zero");
            }

            return;
        }

        // previousZoomFactor holds the inverted value, so the input is inverted before comparing it
        // against the stored reciprocal.
        if (1 / zoomFactor == previousZoomFactor) return;

        zoomFactor = 1 / zoomFactor;

        previousZoomFactor = zoomFactor;
        for (int i = 0; i < cameras.Length; i++)
        {
            cameras[i].orthographicSize = orthographicSize * zoomFactor;
        }
    }

    public void SetPosition(Vector2 position)
    {
        transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
    }

    public void ResetAfter(float time)
    {
        // Invoke finds the method by its name string, so renaming ResetBaseOrthographicSizeAndZoom
        // breaks this call without a compile error.
        Invoke("ResetBaseOrthographicSizeAndZoom", time);
    }

    public void SetOrthographicSize(float wantedSize)
    {
        if(wantedSize.IsZero())
        {
            Debug.LogError("Trying to set orthographic size to zero");
            return;
        }

        // Stored as the new base for later SetZoom calls; the zoom cache is cleared so the next
        // SetZoom applies again.
        orthographicSize = wantedSize;
        previousZoomFactor = -1;

        for (int i = 0; i < cameras.Length; i++)
        {
            cameras[i].orthographicSize = orthographicSize;
        }
    }

    public void SetMaskColor(Color color)
    {
        // The Unity object check is false when no mask is assigned or the mask was destroyed.
        if(cameraMask)
        {
            cameraMask.color = color;
        }
        else
        {
            Debug.LogWarning("Missing camera mask!");
        }
    }
}
