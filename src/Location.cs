/*
 * Describes a location asset: its shared scenes, its ordered level compositions, its music and its
 * time period. StartLocation loads only the common scenes and then requests that the loading
 * screen close. StartLevel is a coroutine that loads one level's composition, recentres the first
 * scene's root objects, applies LevelVisibility, picks the customer list, and then raises
 * levelLoaded, locationLayoutModified and levelReady in that order. Both set the static current
 * location. The remaining helpers insert levels, gather every scene for validation, and check that
 * gameplay locations have levels with balancings.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;
using Vector3 = UnityEngine.Vector3;


[Serializable]
public class Location : ScriptableObject
{
    public bool isGameplayLocation = true;
    public bool enforceScreenRatio = true;
    public bool includeInBuild = true;

    [Space(6f)]
    public Music locationMusic;

    public Composition commonScenes;
    public LevelComposition[] levels;

    public LevelTimePeriod timePeriod;
    
    /// <summary>
    /// Set true when StartLocation finishes loading, and reset by the next StartLevel.
    /// </summary>
    static bool showAddWhenStartingNextLevel = true;

    static Location currentLocation;

    public IEnumerator StartLevel(int index)
    {
        // An invalid index logs an error and ends the coroutine before any state changes.
        if (!levels.InRange(index))
        {
            Debug.LogError("Level index out of range for location " + name + "(" + index + "/" + levels.Length + ")");
            yield break;
        }

        EventHolder events = GameEventSystem.Events;
        currentLocation = this;

        LevelComposition level = levels[index];

        // during the day, an already played level other than the tutorial doesn't show a cinematic
        CineDirectorController.eCinematicToPlay cinematicToPlay = CineDirectorController.GetCinematicToPlayAtStart();
        // A non-null stored result from ScoreSystem marks the level as already played.
        if (timePeriod == LevelTimePeriod.Present && ScoreSystem.GetLevelResult(level.balancing) != null && level.balancing != ScriptableObjectSingleton<GameParameters>.Instance.TutorialLevel)
            cinematicToPlay = CineDirectorController.eCinematicToPlay.none;

        Composition composition = levels[index].GetScenesComposition(commonScenes, cinematicToPlay);

        if (showAddWhenStartingNextLevel)
        {
            showAddWhenStartingNextLevel = false;
        }

        yield return composition.Load(level.balancing.name);

        //move root objects to world origin
        yield return new WaitForFixedUpdate();
        // Only the composition's first scene path is moved to the origin, one fixed update after
        // loading.
        SceneManager.GetSceneByPath(composition.scenePaths.First().path).MoveRootObjectsTo(Vector3.zero);

        // Applied after loading, so the new scenes' objects are included, and before the ready
        // events, so listeners see the final layout.
        LevelVisibility.ApplyAllVisibilitiesFor(level.balancing);

        level.balancing.CustomerListHolder.PickCustomerList(level.balancing);

        yield return new WaitForFixedUpdate();

        events.levelLoaded.Invoke(level);
        events.locationLayoutModified.Invoke();
        events.levelReady.Invoke(level);
    }

    public string displayName => "GUI_Location_" + name;

    public bool HasLevels => levels != null && levels.Length > 0;
    /// <summary>
    /// Returns 0 for a null levels array instead of failing.
    /// </summary>
    public int LevelCount => levels == null ? 0 : levels.Length;

    public static Location GetCurrentLocation()
    {
        return currentLocation;
    }

    public IEnumerator StartLocation()
    {
        currentLocation = this;
        GameEventSystem.Events.startingLocationLoad.Invoke(this);


        yield return commonScenes.Load(name);

        GameEventSystem.Events.requestCloseLoadingScreen.Invoke();

        showAddWhenStartingNextLevel = true;
    }

    public void AddLevel(int listIndex)
    {
        if (levels == null)
        {
            levels = new LevelComposition[0];
        }

        if (!levels.InRange(listIndex))
        {
            listIndex = levels.Length;
        }

        LevelComposition[] levelsTmp = new LevelComposition[levels.Length + 1];

        int insertingIndex = 0;
        for (; insertingIndex < listIndex; insertingIndex++)
        {
            levelsTmp[insertingIndex] = levels[insertingIndex];
        }
        levelsTmp[insertingIndex] = new LevelComposition();
        while (insertingIndex < levels.Length)
        {
            // The index on the left is incremented before the right side is read, so each pass
            // copies levels[i] into levelsTmp[i+1].
            levelsTmp[++insertingIndex] = levels[insertingIndex - 1];
        }

        levels = levelsTmp;
    }

    public void AddLevel(LevelBalancing newBalancing, int listIndex)
    {
        if (levels == null)
        {
            levels = new LevelComposition[0];
        }

        if (!levels.InRange(listIndex))
        {
            listIndex = levels.Length;
        }

        LevelComposition[] levelsTmp = new LevelComposition[levels.Length + 1];

        int insertingIndex = 0;
        for (; insertingIndex < listIndex; insertingIndex++)
        {
            levelsTmp[insertingIndex] = levels[insertingIndex];
        }
        levelsTmp[insertingIndex] = new LevelComposition();
        levelsTmp[insertingIndex].balancing = newBalancing;   //add the new level with his balancing onto row insertingIndex
        while (insertingIndex < levels.Length)
        {
            levelsTmp[++insertingIndex] = levels[insertingIndex - 1];
        }

        levels = levelsTmp;
    }

    public Composition GetAllScenes()
    {
        // Returns null without levels or common scenes. Otherwise it sums the common scenes with
        // each level's extra, intro and outro scenes, each validated under a label naming the
        // location and level.
        if (levels == null)
            return null;
        if (commonScenes == null)
            return null;

        Composition composition = commonScenes.Validate(name + " common scenes");

        for (int i = 0; i < levels.Length; i++)
        {
            LevelComposition level = levels[i];

            string levelName = name + " " + level.Name;

            composition += level.GetExtraScenes().Validate(levelName + " extra scenes");
            
            composition += level.intro.levels.Validate(levelName + " intro levels");

            composition += level.intro.characters.Validate(levelName + " intro characters");
            
            composition += level.outro.levels.Validate(levelName + " outro levels");
            
            composition += level.outro.characters.Validate(levelName + " outro characters");
        }

        return composition;
    }

    public SanityCheckResult SanityCheck(LevelsManifest.ErrorReporterDelegate report)
    {
        // Non-gameplay locations skip the level checks.
        if (!isGameplayLocation)
            return SanityCheckResult.Ok;

        if (levels == null || levels.Length == 0)
        {
            report("Location {0} has no levels", name);
            return SanityCheckResult.Error;
        }

        SanityCheckResult result = SanityCheckResult.Ok;

        // Every bad level is reported; the loop does not stop at the first one.
        for (int i = 0; i < levels.Length; i++)
        {
            LevelComposition level = levels[i];
            if (level == null)
            {
                result = SanityCheckResult.Error;
                report("Level {0} of location {1} is null", i.ToString(), name);
            }
            else if (!level.balancing)
            {
                result = SanityCheckResult.Error;
                report("Level {0} of location {1} has no balancing", i.ToString(), name);
            }
        }

        return result;
    }

    public int GetCompositionIndexByName(string compName)
    {
        // Linear search by composition name, returning -1 when none matches.
        for (int i = 0; i < levels.Length; i++)
        {
            if (levels[i].Name == compName)
            {
                return i;
            }
        }
        return -1;
    }
}
