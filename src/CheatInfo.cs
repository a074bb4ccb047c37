// Description of one [CheatFunction] method: name, category, parameters and menu label.
using System;
using System.Reflection;
using ELRENOR;

public class CheatInfo
{
    public readonly MethodInfo method;
    public readonly CheatFunctionAttribute attribute;

    public CheatInfo(MethodInfo method, CheatFunctionAttribute attribute)
    {
        this.method = method;
        this.attribute = attribute;
    }

    public string Name
    {
        get { return method.Name; }
    }

    public CheatCategory Category
    {
        get { return attribute.category; }
    }

    public ParameterInfo[] Parameters
    {
        get { return method.GetParameters(); }
    }

    // CustomMenuDisplay names a static string method of the declaring class, or is the label itself.
    public string DisplayName
    {
        get
        {
            string custom = attribute.CustomMenuDisplay;
            if (string.IsNullOrEmpty(custom))
            {
                return method.DeclaringType.Name + "." + method.Name;
            }
            // Looked up as a static method of the declaring class, public or not. It is used only
            // when it takes no parameters and returns string; otherwise CustomMenuDisplay is shown
            // as the label itself.
            MethodInfo display = method.DeclaringType.GetMethod(custom, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (display != null && display.ReturnType == typeof(string) && display.GetParameters().Length == 0)
            {
                try
                {
                    return (string)display.Invoke(null, null);
                }
                catch (TargetInvocationException)
                {
                    // A display method that throws falls back to the bare method name, without the
                    // declaring type.
                    return method.Name;
                }
            }
            return custom;
        }
    }
}
