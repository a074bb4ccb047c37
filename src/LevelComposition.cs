/*
 * Pairs a LevelBalancing asset with the extra and removed scene compositions and the intro and
 * outro cinematics of one level, and merges these with the common scenes into the scene set to
 * load.
 */
using System;
using ELRENOR;
using Sirenix.Utilities;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.Playables;
using UnityEngine.Serialization;

[Serializable]
public class LevelComposition
{
    public LevelBalancing balancing;
    
    [SerializeField]
    private Composition extraScenes;

    [SerializeField]
    private Composition removeScenes;

    [SerializeField]
    public CinematicComposition intro;

    [SerializeField]
    public CinematicComposition outro;


    public LevelComposition()
    {
        balancing = null;
        intro = new CinematicComposition();
        outro = new CinematicComposition();
        extraScenes = new Composition();
        removeScenes = new Composition();
    }

    public string Name
    {
        get
        {
            // Returns the literal "null" when no balancing is assigned; showShop and
            // challengeLevel below have no such check and need balancing to be set.
            if (!balancing)
            {
                return "null";
            }
            return balancing.name;
        }

    }


    public bool showShop
    {
        get
        {
            return balancing.showShop;
        }
    }

    public bool challengeLevel
    {
        get
        {
            return balancing.isChallenge;
        }
    }

    public Composition GetScenesComposition(Composition commonScenes, CineDirectorController.eCinematicToPlay cineToPlay)
    {
        // The common and extra scenes are merged first. Intro scenes are added only when
        // LevelScheduler is not skipping intros and the intro is requested, and removeScenes is
        // subtracted after every addition. Any value other than none or intro throws.
        var result = commonScenes + extraScenes;
        if (!LevelScheduler.LDSkipIntro())
        {
            switch (cineToPlay)
            {
                case CineDirectorController.eCinematicToPlay.none:
                    break;
                case CineDirectorController.eCinematicToPlay.intro:
                    result += intro.levels;
                    result += intro.characters;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("cineToPlay", cineToPlay, null);
            }
        }
        result -= removeScenes;
        return result;
    }

    public Composition GetExtraScenes()
    {
        return extraScenes;
    }
}
