/*
 * Fits a cinematic camera to the screen shape by blending its distance, field of view,
 * black-stripe scale and background scale between two reference aspect ratios. It runs whenever
 * the component is enabled, in edit mode too, and AdaptZoom can be called again after the aspect
 * changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Cine3DCamera : MonoBehaviour
{
    public Camera camera;
    public RectTransform blackStripesCanvas;
    public Transform backgroundAnchor;

    [System.Serializable]
    public struct Cine3DRatio
    {
        public int width;
        public int height;
        public float FOV;
        public float zOffset;
        public float blackStripesCanvasScale;
        public float backgroundScale;

        public float aspect => (float) width / height;
    }

    public Cine3DRatio smallestRatio;
    public Cine3DRatio highestRatio;

    void OnEnable()
    {
        AdaptZoom();
    }

    public void AdaptZoom()
    {
        {
            float aspect = camera.aspect;

            // InverseLerp clamps to 0..1, so aspects outside the two references use the nearer
            // one. For example, references of 4:3 (1.33) and 21:9 (2.33) with a 16:9 camera (1.78)
            // give 0.44.
            float interpolatedValue = Mathf.InverseLerp(smallestRatio.aspect, highestRatio.aspect, aspect);

            camera.transform.localPosition = new Vector3(0, 0, Mathf.Lerp(smallestRatio.zOffset, highestRatio.zOffset, interpolatedValue));
            camera.fieldOfView = Mathf.Lerp(smallestRatio.FOV, highestRatio.FOV, interpolatedValue);
            blackStripesCanvas.localScale = Vector3.one * Mathf.Lerp(smallestRatio.blackStripesCanvasScale, highestRatio.blackStripesCanvasScale, interpolatedValue);
            backgroundAnchor.localScale = Vector3.one * Mathf.Lerp(smallestRatio.backgroundScale, highestRatio.backgroundScale, interpolatedValue);
        }
    }
}
