/*
 * Class-only attribute that carries a material name and a prefix string.
 */
using System;

using UnityEngine;

[AttributeUsage(AttributeTargets.Class)]
public class CharacterWizardAttribute : Attribute
{
    public readonly string characterPrefix;
    public readonly string characterMaterialName;

    /// <summary>
    /// The material name comes before the prefix, and both default to empty strings.
    /// </summary>
    public CharacterWizardAttribute(string materialName = "", string prefix = "")
    {
        this.characterPrefix = prefix;
        this.characterMaterialName = materialName;
    }
}
