// Stand-in for UnityEngine.UI.CanvasScaler, AspectRatioFitter, GraphicRaycaster, LayoutGroup, HorizontalOrVerticalLayoutGroup, LayoutRebuilder (uGUI): settings kept, no layout pass.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
            ConstantPhysicalSize
        }

        [SerializeField] ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] protected float m_MatchWidthOrHeight;

        /// <summary>
        /// The settings are only stored and the canvas is never scaled, unlike uGUI.
        /// </summary>
        protected CanvasScaler()
        {
        }

        public ScaleMode uiScaleMode
        {
            get { return m_UiScaleMode; }
            set { m_UiScaleMode = value; }
        }

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }

        public float matchWidthOrHeight
        {
            get { return m_MatchWidthOrHeight; }
            set { m_MatchWidthOrHeight = value; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode
        {
            None,
            WidthControlsHeight,
            HeightControlsWidth,
            FitInParent,
            EnvelopeParent
        }

        [SerializeField] AspectMode m_AspectMode = AspectMode.None;
        [SerializeField] float m_AspectRatio = 1f;

        protected AspectRatioFitter()
        {
        }

        public float aspectRatio
        {
            get { return m_AspectRatio; }
            set { m_AspectRatio = Mathf.Clamp(value, 0.001f, 1000f); }
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        protected GraphicRaycaster()
        {
        }

        public override Camera eventCamera
        {
            get
            {
                Canvas c = GetComponent<Canvas>();
                if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay) return null;
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class LayoutRebuilder
    {
        /// <summary>
        /// Rebuilds nothing, unlike uGUI, which recalculates the layout under layoutRoot at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
