/*
 * Empty PropertyAttribute subclass with no data, usable only as a marker.
 */
using UnityEngine;

namespace ELRENOR
{
    public class BaseWindowAttribute : PropertyAttribute
    {
    }
}
