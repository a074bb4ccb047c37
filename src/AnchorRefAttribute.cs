/*
 * Marks an AnchorReference field with icon, facing, axis, count and navmesh settings, which
 * Anchor.BindReference copies onto the anchor. GetIconName picks the icon from a fixed name, then
 * from a named method on the owner, then from a default.
 */
using ELRENOR;
using UnityEngine;
public class AnchorRefAttribute : ConditionalHideFunctionAttribute
{
    public string iconName;
    public string iconNameFunction;
    public bool hideForward;
    public bool constrainOnX;
    public int minCount;
    public int maxCount = int.MaxValue;
    public bool mustBeOnNavmesh;

    /// <summary>
    /// Used only when iconNameFunction names a method that cannot be found; an empty
    /// iconNameFunction returns "default" instead.
    /// </summary>
    public static string defaultIconName = "default Anchor Icon";

    public AnchorRefAttribute() : base("", false)
    {
        
    }

    public AnchorRefAttribute(string hideFunction) : base(hideFunction, true)
    {

    }

    public string GetIconName(object owner)
    {
        if (string.IsNullOrEmpty(iconName))
        {
            if (string.IsNullOrEmpty(iconNameFunction))
            {
                return "default";
            }

            // Searches the owner's runtime type for a public or non-public instance method and
            // calls it with no arguments; a return value that is not a string becomes null.
            var method = owner.GetType().GetMethod(iconNameFunction,
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.FlattenHierarchy
            );
            return method != null
                ? method.Invoke(owner, new object[0]) as string
                : defaultIconName;
        }
        else
        {
            return iconName;
        }
    }
}
