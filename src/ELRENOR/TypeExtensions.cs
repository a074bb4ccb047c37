// Type relations.
using System;

namespace ELRENOR
{
    public static class TypeExtensions
    {
        // True when type is baseType or inherits or implements it.
        public static bool DerivesFrom(this Type type, Type baseType)
        {
            return type != null && baseType != null && baseType.IsAssignableFrom(type);
        }
    }
}
