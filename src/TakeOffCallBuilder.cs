/*
 * Draws the cheat menu's pickers for this game's parameter types and adds the chosen objects to
 * the call's parameters. GetParameterOfType sends each known type to a helper that lays out IMGUI
 * buttons, and other types go to the base builder. Picking a level balancing takes two steps:
 * currentLocation remembers the chosen location between GUI frames until a level is picked.
 */
using ELRENOR;
using System;
using UnityEngine;

public class TakeOffCallBuilder : CallBuilder
{
    public TakeOffCallBuilder(CheatInfo info) : base(info)
    {
    }

    /// <summary>
    /// The location opened in the level-balancing picker; while null, no column of levels is drawn.
    /// Choosing a balancing or a minigame clears it.
    /// </summary>
    Location currentLocation;

    /// <summary>
    /// Types are checked in this order and the first match handles the parameter; name is passed on
    /// only to the base builder.
    /// </summary>
    protected override bool GetParameterOfType(Type paramType, Vector2 size, string name)
    {
        if (paramType == typeof(Luggage))
        {
            return GetLuggage(size);
        }
        if (paramType == typeof(LevelBalancing))
        {
            return GetLevelBalancing(size);
        }
        if (paramType == typeof(MiniGame))
        {
            return GetMiniGame(size);
        }
        if (paramType == typeof(SimpleGame))
        {
            return GetSimpleGame(size);
        }
        if (paramType == typeof(TakeOffPlayerData.CheatLevelResultAndBalancing))
        {
            return GetLevelResult(size);
        }
        if (paramType == typeof(Location))
        {
            return GetLocation(size);
        }
        return base.GetParameterOfType(paramType, size, name);
    }

    /// <summary>
    /// Each helper returns false whatever is clicked. A choice shows only as an entry appended to
    /// buildParameters, and each click appends another one.
    /// </summary>
    bool GetLuggage(Vector2 size)
    {
        GUILayout.BeginVertical();
        foreach (var lug in ScriptableObjectSingleton<GameParameters>.Instance.luggages)
        {
            if (BaseCheatManager.Button(new GUIContent(lug.name), size))
            {
                buildParameters.Add(lug);
            }
        }

        GUILayout.EndVertical();
        return false;
    }

    bool GetLevelResult(Vector2 size)
    {
        GUILayout.BeginVertical();
        foreach (var location in ScriptableObjectSingleton<LevelsManifest>.Instance.GetLocations())
        {
            foreach (var level in location.levels)
            {
                // Levels with no stored result are left out. The button label is the score-system
                // key for the level's location and balancing.
                if (ScoreSystem.HasLevelResult(level.balancing))
                {
                    if ( BaseCheatManager.Button(new GUIContent(ScoreSystem.KeyForLocationAndBalancing(level.balancing.location, level.balancing)), size))
                    {
                        var cheatResultAndBalancing = new TakeOffPlayerData.CheatLevelResultAndBalancing();
                        cheatResultAndBalancing.balancing = level.balancing;
                        cheatResultAndBalancing.result = ScoreSystem.GetLevelResult(level.balancing);
                        buildParameters.Add(cheatResultAndBalancing);
                    }
                }
            }
        }

        GUILayout.EndVertical();
        return false;
    }
    
    bool GetSimpleGame(Vector2 size)
    {
        GUILayout.BeginVertical();
        
        // Lists every loaded SimpleGame, including assets and inactive objects, not only those
        // placed in the scene.
        var simpleGames = Resources.FindObjectsOfTypeAll<SimpleGame>();
        
        foreach (var simpleGame in simpleGames)
        {
            if (BaseCheatManager.Button(new GUIContent(simpleGame.name), size))
            {
                buildParameters.Add(simpleGame);
            }
        }

        GUILayout.EndVertical();
        return false;
    }


    bool GetMiniGame(Vector2 size)
    {
        GUILayout.BeginVertical();
        foreach (var mg in ScriptableObjectSingleton<MiniGameCheatList>.Instance.games)
        {
            if (BaseCheatManager.Button(new GUIContent(mg.name), size))
            {
                buildParameters.Add(mg);
                // Choosing a minigame also closes any location left open in the balancing picker.
                currentLocation = null;
            }
        }

        GUILayout.EndVertical();
        return false;
    }

    bool GetLocation(Vector2 size)
    {
        GUILayout.BeginHorizontal();

        var manifest = ScriptableObjectSingleton<LevelsManifest>.Instance;
        
        GUILayout.BeginVertical();
        foreach (var location in manifest.GetLocations())
        {
            // Only locations without levels are offered here; locations with levels belong to the
            // balancing picker.
            if (!location.HasLevels)
            {
                if (BaseCheatManager.Button(new GUIContent(location.name), size))
                {
                    buildParameters.Add(location);
                }
            }
        }

        GUILayout.EndVertical();

        // The flexible space pushes the button column to the left of the row.
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        return false;
    }

    private bool GetLevelBalancing(Vector2 size)
    {
        GUILayout.BeginHorizontal();

        var manifest = ScriptableObjectSingleton<LevelsManifest>.Instance;

        GUILayout.BeginVertical();
        foreach (var location in manifest.GetLocations())
        {
            if (location.HasLevels)
            {
                if (BaseCheatManager.Button(new GUIContent(location.name), size))
                {
                    // Selecting a location only opens its levels in the second column; nothing is
                    // added yet.
                    currentLocation = location;
                }
            }
        }

        GUILayout.EndVertical();

        GUILayout.BeginVertical();
        if (currentLocation)
        {
            foreach (var level in currentLocation.levels)
            {
                if (BaseCheatManager.Button(new GUIContent(level.balancing.name), size))
                {
                    buildParameters.Add(level.balancing);
                    // Adding a balancing closes the level column, so the next pick starts again
                    // from the location list.
                    currentLocation = null;
                }
            }
        }
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        return false;
    }
}
