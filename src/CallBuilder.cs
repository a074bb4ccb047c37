// Gathers the arguments of one cheat call (buildParameters, in parameter order) and invokes the
// cheat once all are there. DrawNextParameter offers choices for the next missing parameter.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class CallBuilder
{
    protected readonly CheatInfo cheatInfo;
    private readonly List<object> _buildParameters = new List<object>();

    public CallBuilder(CheatInfo cheatInfo)
    {
        this.cheatInfo = cheatInfo;
    }

    public CheatInfo Info
    {
        get { return cheatInfo; }
    }

    public List<object> buildParameters
    {
        get { return _buildParameters; }
    }

    public bool IsComplete
    {
        // Also true at once for a cheat with no parameters.
        get { return _buildParameters.Count >= cheatInfo.Parameters.Length; }
    }

    public object Invoke()
    {
        ParameterInfo[] parameters = cheatInfo.Parameters;
        var args = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            // Parameters not gathered take their declared default, else null.
            args[i] = i < _buildParameters.Count ? _buildParameters[i] : (parameters[i].HasDefaultValue ? parameters[i].DefaultValue : null);
        }
        // The null target means only static cheat methods can be invoked.
        return cheatInfo.method.Invoke(null, args);
    }

    public void DrawNextParameter(Vector2 size)
    {
        if (IsComplete)
        {
            return;
        }
        // The next parameter is the one at the count already gathered, so arguments are collected
        // strictly in order.
        ParameterInfo parameter = cheatInfo.Parameters[_buildParameters.Count];
        GUILayout.Label(parameter.Name + " (" + parameter.ParameterType.Name + ")");
        // The result is not used here; a picked value shows as progress on the next draw.
        GetParameterOfType(parameter.ParameterType, size, parameter.Name);
    }

    // Offers values for ints, floats, bools and enums; true when one was picked.
    protected virtual bool GetParameterOfType(Type paramType, Vector2 size, string name)
    {
        if (paramType == typeof(int) || paramType == typeof(float))
        {
            foreach (int value in new[] { 0, 1, 2, 3, 5, 10, 30, 60, 100, 1000 })
            {
                if (BaseCheatManager.Button(new GUIContent(value.ToString()), size))
                {
                    // Floats get the same fixed choices as floats, e.g. 30 becomes 30f, so the
                    // boxed type matches the parameter.
                    _buildParameters.Add(paramType == typeof(int) ? (object)value : (float)value);
                    return true;
                }
            }
        }
        else if (paramType == typeof(bool))
        {
            foreach (bool value in new[] { true, false })
            {
                if (BaseCheatManager.Button(new GUIContent(value.ToString()), size))
                {
                    _buildParameters.Add(value);
                    return true;
                }
            }
        }
        else if (paramType.IsEnum)
        {
            foreach (object value in Enum.GetValues(paramType))
            {
                if (BaseCheatManager.Button(new GUIContent(value.ToString()), size))
                {
                    _buildParameters.Add(value);
                    return true;
                }
            }
        }
        // Other types offer no choices here; subclasses can override this to handle them.
        return false;
    }
}
