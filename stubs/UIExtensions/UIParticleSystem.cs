// Stand-in for Unity UI Extensions' UIParticleSystem (UnityEngine.UI.Extensions): the graphic that shows a
// ParticleSystem inside a canvas. It keeps the material it is given; nothing is drawn.
namespace UnityEngine.UI.Extensions
{
    public class UIParticleSystem : MaskableGraphic
    {
    }
}
