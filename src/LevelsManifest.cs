/*
 * Holds the game's locations and start scenes as a singleton asset and routes requests to start
 * locations and levels. Each start first stops the current level. It then passes GameStart either
 * a location, or a location plus a level index found by searching each location's levels for a
 * balancing. Until the intro flow is complete, requests for the first location or the world map
 * start the intro's current balancing instead. SanityCheck checks that every location is non-null
 * and passes its own check, and that each balancing appears in exactly one level.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;

using System.ComponentModel.Design;
using Sirenix.OdinInspector;
using SylaZo.Scripts;


public class LevelsManifest : ScriptableObjectSingleton<LevelsManifest>
{

    public static bool IsBuilding = false;

    [SerializeField]
    public ScenePath splashScreen;

    [SerializeField]
    ScenePath startScene;

    [SerializeField]
    ScenePath menuTentScene;

    [SerializeField]
    Location firstLocation;

    [SerializeField]
    Location[] locations;

    public void LoadFirstLocation()
    {
        Debug.Log("levelsManifest LoadFirstLocation: " + firstLocation);
        if (IntroFlowManager.Instance.IntroCompleted())
        {
            StartLocation(firstLocation);
        }
        else //if intro is not entirely completed, we check balancing, because GameStart don't have the ref
        {
            StartLevel(IntroFlowManager.Instance.BalancingForCurrentStep());
        }
    }

    public static void StartLocation(Location location)
    {
        LevelScheduler.StopCurrentLevel();

        GameStart.Instance.StartLocation(location);
    }

    public static void StartLocation(string locationName)
    {
        StartLocation(Instance.GetLocationByName(locationName));
    }

    public Location[] GetLocations(Predicate<Location> predicate = null)
    {
        // Without a predicate the stored array itself is returned, not a copy.
        if (predicate != null)
            return locations.Where(t => predicate(t)).ToArray();

        return locations;
    }

    public Location GetLocationByName(string locationName)
    {
        // Skips null entries and returns null when no location has that asset name.
        return locations.FirstOrDefault(l => l != null && l.name == locationName);
    }

    public static void LeaveLevel()
    {
        int sceneCount = SceneManager.sceneCount;
        // Walks the loaded scenes from the last index down and unloads each one except the scene
        // named Start.
        while (--sceneCount >= 0)
        {
            Scene scene = SceneManager.GetSceneAt(sceneCount);

            if (scene.name != "Start")
                SceneManager.UnloadSceneAsync(scene);
        }
    }

    [CheatFunction(CheatCategory.Global, true)]
    public static void GotoLocation(Location location)
    {
        StartLocation(location);
    }

    [CheatFunction(CheatCategory.Global, true)]    
    static void GotoLevel(LevelBalancing balancing)
    {
        StartLevel(balancing);
    }

    public int GetLocationAndBalancingIndex(LevelBalancing balancing, out Location location)
    {
        // Scans locations from last to first and their levels from first to last. Returns the
        // level's index within the matching location and outputs that location, or -1 and null
        // when no level uses the balancing.
        for (int locationIndex = locations.Length; --locationIndex >= 0;)
        {
            location = Instance.locations[locationIndex];

            for (int levelIndex = 0; levelIndex < location.levels.Length; ++levelIndex)
            {
                if (location.levels[levelIndex].balancing == balancing)
                {
                    return levelIndex;
                }
            }
        }

        location = null;
        return -1;
    }

    public static void StartLevel(LevelBalancing balancing)
    {
        LevelScheduler.StopCurrentLevel();

        Location location;
        int levelIndex = Instance.GetLocationAndBalancingIndex(balancing, out location);
        // An unknown balancing leaves location null, so nothing starts, even though the current
        // level has already been stopped.
        if (location != null)
        {
            GameStart.Instance.StartLevel(location, levelIndex);
        }
    }


    public static void LoadWorldMap()
    {
        if (!IntroFlowManager.Instance.IntroCompleted())
            StartLevel(IntroFlowManager.Instance.BalancingForCurrentStep());
        else
            Instance.StartLocation(0);
    }

    public void StartLocation(int index)
    {
        // Out-of-range indices are ignored without a report.
        if (index >= 0 && index < locations.Length)
        {
            StartLocation(locations[index]);
        }
    }

    /// <summary>
    /// Static scratch map from each balancing to the locations whose levels use it. It is rebuilt
    /// on every instance check.
    /// </summary>
    private static readonly Dictionary<LevelBalancing, List<Location>> usedBalancing = new Dictionary<LevelBalancing, List<Location>>();

    public delegate void ErrorReporterDelegate(string format, params object[] other);

    public static SanityCheckResult SanityCheck(ErrorReporterDelegate report = null)
    {
        if (report == null)
        {
            // Unity's error log is the default reporter.
            report = Debug.LogErrorFormat;
        }

        // Any exception during the check is reported and counted as an error instead of
        // propagating.
        try
        {
            if (!Instance)
            {
                report("No LevelsManifest instance.");
                return SanityCheckResult.Error;
            }

            return Instance.SanityCheckInstance(report);
        }
        catch (Exception e)
        {
            report("Caught exception {0}", e.Message);
            return SanityCheckResult.Error;
        }
    }

    SanityCheckResult SanityCheckInstance(ErrorReporterDelegate report)
    {
        SanityCheckResult result = SanityCheckResult.Ok;
        if (locations == null)
        {
            result = SanityCheckResult.Error;
            report("LevelsManifest has no locations");
        }
        else
        {
            usedBalancing.Clear();

            //sanity check each location
            for (int locationIndex = locations.Length; --locationIndex >= 0;)
            {
                Location location = locations[locationIndex];
                if (location == null)
                {
                    report("Location {0} in LevelsManifest is null", locationIndex);
                    result = SanityCheckResult.Error;
                }
                else
                {
                    //get all balancings used
                    for (int levelIndex = 0; levelIndex < location.levels.Length; ++levelIndex)
                    {
                        LevelComposition level = location.levels[levelIndex];
                        if (level.balancing)
                        {
                            List<Location> locationsWithBalancing;
                            // A location is added once per level that uses the balancing, so two
                            // levels in one location also count as two uses.
                            if (!usedBalancing.TryGetValue(level.balancing, out locationsWithBalancing))
                            {
                                locationsWithBalancing = new List<Location>();
                                usedBalancing.Add(level.balancing, locationsWithBalancing);
                            }
                            locationsWithBalancing.Add(location);
                        }
                    }

                    //sanity check the location
                    SanityCheckResult locationResult = location.SanityCheck(report);
                    // Keeps whichever result has the higher enum value across all locations.
                    if (locationResult > result)
                    {
                        result = locationResult;
                    }
                }
            }

            //sanity check balancings used
            foreach (KeyValuePair<LevelBalancing, List<Location>> usage in usedBalancing)
            {
                List<Location> locationsWithBalancing = usage.Value;
                int usages = locationsWithBalancing.Count;
                // Only balancings used at least once are in the map, so this flags shared ones.
                // Example: a balancing in two levels is reported with count 2 and both locations
                // are listed.
                if (usages != 1)
                {
                    report("balancing {0} is used in {1} levels:", usage.Key.name, usages.ToString());
                    for (int locationIndex = locationsWithBalancing.Count; --locationIndex >= 0;)
                    {
                        report(" - {0}", locationsWithBalancing[locationIndex].name);
                    }
                    result = SanityCheckResult.Error;
                }
            }
        }
        return result;
    }

    public LevelBalancing GetLevelByName(string levelName)
    {
        // Returns the first balancing with that asset name, skipping null levels and levels
        // without a balancing.
        foreach (var location in locations)
        {
            foreach(var level in location.levels)
            {
                if(level != null && level.balancing && level.balancing.name == levelName)
                {
                    return level.balancing;
                }
            }
        }

        return null;
    }

}
