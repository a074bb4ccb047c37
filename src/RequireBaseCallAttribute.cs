// Marks a virtual method whose overrides must call the base implementation.
using System;

[AttributeUsage(AttributeTargets.Method, Inherited = true)]
public class RequireBaseCallAttribute : Attribute
{
}
