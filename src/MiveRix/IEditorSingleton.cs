// Marker for singletons that also have to be reachable in edit mode (editor tools look them up).
namespace MiveRix
{
    public interface IEditorSingleton
    {
    }
}
