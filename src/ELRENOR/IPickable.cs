/*
 * Contract that asks whether an object lies under a given 2D mouse position.
 */
namespace ELRENOR
{
    public interface IPickable
    {
        bool IsUnder( UnityEngine.Vector2 mousePosition );
    }
}
