// Stand-in for UnityEngine.PostProcessing (Post-Processing Stack v1): applies no effect; the behaviour keeps its profile and the
// profile keeps its models' settings.
namespace UnityEngine.PostProcessing
{
    public abstract class PostProcessingModel
    {
        bool m_Enabled;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public class AntialiasingModel : PostProcessingModel
    {
    }

    public class PostProcessingProfile : ScriptableObject
    {
        public AntialiasingModel antialiasing = new AntialiasingModel();
    }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
