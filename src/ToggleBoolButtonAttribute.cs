/*
 * Marker attribute for fields or properties that carries no data.
 */
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class ToggleBoolButtonAttribute : Attribute
{

    public ToggleBoolButtonAttribute()
    {
    }

}
