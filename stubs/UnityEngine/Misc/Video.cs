// Stand-in for UnityEngine.Video (VideoPlayer, VideoRenderMode, VideoAspectRatio): decodes and shows nothing. A player keeps its
// settings; Prepare completes on the player's next frame when it has a url. There is no video content: Play without a url
// does not start, and a played url ends on the player's next frame (isPlaying turns false then).
namespace UnityEngine.Video
{
    public enum VideoRenderMode
    {
        CameraFarPlane = 0,
        CameraNearPlane = 1
    }

    public enum VideoAspectRatio
    {
        NoScaling = 0,
        FitHorizontally = 2,
        Stretch = 5
    }

    public sealed class VideoPlayer : Behaviour
    {
        internal string m_Url;
        internal Camera m_TargetCamera;
        internal VideoRenderMode m_RenderMode;
        internal VideoAspectRatio m_AspectRatio = VideoAspectRatio.FitHorizontally;
        internal bool m_PlayOnAwake = true;
        internal bool m_WaitForFirstFrame = true;
        internal bool m_Preparing;
        internal bool m_Prepared;
        internal bool m_Playing;
        internal int m_PlayFrame = -1;

        public string url
        {
            get { return m_Url; }
            set
            {
                if (m_Url == value) return;
                Stop();
                m_Url = value;
            }
        }

        public Camera targetCamera { get => m_TargetCamera; set => m_TargetCamera = value; }
        public VideoRenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public VideoAspectRatio aspectRatio { get => m_AspectRatio; set => m_AspectRatio = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public bool waitForFirstFrame { get => m_WaitForFirstFrame; set => m_WaitForFirstFrame = value; }
        public bool isPrepared => m_Prepared;
        public bool isPlaying => m_Playing;

        public void Prepare()
        {
            if (!m_Prepared && !string.IsNullOrEmpty(m_Url)) m_Preparing = true;
        }

        public void Play()
        {
            if (!isActiveAndEnabled || string.IsNullOrEmpty(m_Url)) return;
            m_Preparing = false;
            m_Prepared = true;
            m_Playing = true;
            m_PlayFrame = Time.frameCount;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Preparing = false;
            m_Prepared = false;
        }

        internal override void EngineOnEnable()
        {
            if (m_PlayOnAwake) Play();
        }

        internal override void EngineOnDisable()
        {
            Stop();
        }

        internal override void EngineUpdate()
        {
            if (m_Preparing)
            {
                m_Preparing = false;
                m_Prepared = true;
            }
            if (m_Playing && Time.frameCount != m_PlayFrame) m_Playing = false;
        }
    }
}
