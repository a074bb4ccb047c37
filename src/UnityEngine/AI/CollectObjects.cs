/*
 * Three collection choices with explicit values 0 to 2, which stay fixed if members are reordered.
 */
using UnityEngine.Serialization;

namespace UnityEngine.AI
{
    public enum CollectObjects
    {
        All = 0,
        Volume = 1,
        Children = 2,
    }
}
