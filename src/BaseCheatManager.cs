// Cheat menu: collects every static [CheatFunction] method of the game by reflection. StartCheat(name)
// runs a cheat at once, or, when it takes parameters, keeps it pending until its CallBuilder has them
// all (the menu offers them through IMGUI while Show is on; F1 toggles Show) and then runs it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ELRENOR;
using UnityEngine;

public class BaseCheatManager : MonoBehaviour
{
    public static bool keysActive = true;

    private static List<CheatInfo> cheats;
    private CallBuilder pendingBuilder;
    public Vector2 buttonSize = new Vector2(200f, 30f);

    public bool Show { get; set; }

    public static IList<CheatInfo> Cheats
    {
        get
        {
            if (cheats == null)
            {
                cheats = new List<CheatInfo>();
                const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                foreach (Type type in typeof(BaseCheatManager).Assembly.GetTypes())
                {
                    foreach (MethodInfo method in type.GetMethods(flags))
                    {
                        var attribute = method.GetCustomAttribute<CheatFunctionAttribute>();
                        if (attribute != null && !method.ContainsGenericParameters)
                        {
                            cheats.Add(new CheatInfo(method, attribute));
                        }
                    }
                }
            }
            return cheats;
        }
    }

    public CallBuilder PendingCheat
    {
        get { return pendingBuilder; }
    }

    public static bool Button(GUIContent content, Vector2 size)
    {
        return GUILayout.Button(content, GUILayout.Width(size.x), GUILayout.Height(size.y));
    }

    public void StartCheat(string cheatName)
    {
        CheatInfo info = Cheats.FirstOrDefault(c => c.Name == cheatName);
        if (info == null)
        {
            Debug.LogWarning("No cheat named " + cheatName);
            return;
        }
        pendingBuilder = GetBuilder(info);
        RunPendingIfComplete();
    }

    protected virtual CallBuilder GetBuilder(CheatInfo cheatInfo)
    {
        return new CallBuilder(cheatInfo);
    }

    protected virtual bool ShouldShowCategory(CheatCategory category)
    {
        return true;
    }

    protected virtual void Update()
    {
        // F1 opens and closes the menu, unless keys are off (TMPInputDialog turns them off while the player types).
        if (keysActive && Input.GetKeyDown(KeyCode.F1))
        {
            Show = !Show;
        }
        RunPendingIfComplete();
    }

    private void RunPendingIfComplete()
    {
        if (pendingBuilder == null || !pendingBuilder.IsComplete)
        {
            return;
        }
        CallBuilder builder = pendingBuilder;
        pendingBuilder = null;
        Debug.Log("Cheat " + builder.Info.Name);
        builder.Invoke();
    }

    protected virtual void OnGUI()
    {
        if (!Show)
        {
            return;
        }
        GUILayout.BeginVertical();
        if (pendingBuilder != null)
        {
            pendingBuilder.DrawNextParameter(buttonSize);
        }
        else
        {
            foreach (CheatInfo info in Cheats)
            {
                if (ShouldShowCategory(info.Category) && Button(new GUIContent(info.DisplayName), buttonSize))
                {
                    StartCheat(info.Name);
                }
            }
        }
        foreach (string message in CheatMessages.Messages)
        {
            GUILayout.Label(message);
        }
        GUILayout.EndVertical();
    }
}
