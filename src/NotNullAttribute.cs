// Marks a serialized reference that must be set; ELRENORMono.SanityCheck logs the message when it is empty.
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class NotNullAttribute : PropertyAttribute
{
    public readonly string message;

    public NotNullAttribute(string message = "Missing object reference for property.")
    {
        this.message = message;
    }
}
