using ELRENOR;
using ELRENOR.Core;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Result game that spawns a mini-game prefab with a preset chosen for the current level, using an
/// intro preset the first time it is played.
/// </summary>
public class MiniGame : ResultGame
{
    public MiniGamePreset FirstStartMinigame
    {
        get
        {
            return _firstPlayMinigame;
        }
    }

    [Serializable]
    public class LevelPresets
    {
        /// <summary>
        /// LevelBalancing the minigame might be presented
        /// </summary>
        [SerializeField]
        public LevelBalancing balancing;
        /// <summary>
        /// Presets than can be selected This Level
        /// </summary>
        [SerializeField]
        public MiniGamePreset[] presets;
        public LevelPresets(LevelBalancing lb, MiniGamePreset[] sets)
        {
            balancing = lb;
            presets = sets;
        }
    }
    /// <summary>
    /// LevelPresets holds and redistribute minigame presets by LevelBalancing
    /// </summary>
    [SerializeField]
    private LevelPresets[] _levelPresets;
    /// <summary>
    /// MonoBehaviour script of the minigame, set here and reused for each new presets
    /// </summary>
    [SerializeField]
    private MonoBehaviour _minigamePrefab;
    /// <summary>
    /// Minigame preset that is used only once, the first time the player start this minigame. Usefull for a special introduction level.
    /// </summary>
    [SerializeField]
    private MiniGamePreset _firstPlayMinigame;

    private ITHMinigame _gameInstance;

    /// <summary>
    /// Saved key built from the asset name, so renaming the asset resets the first-play record.
    /// </summary>
    public string WasMinigamePlayedKey
    {
        get
        {
            return "MinigamePlayed_" + this.name;
        }
    }

    [ELRENOR.CheatFunction(ELRENOR.CheatCategory.InGame, true)]
    public static void CheatLaunchMinigame(MiniGame gameToStart)
    {
        gameToStart.Run(null, false);
    }

    [ELRENOR.CheatFunction(ELRENOR.CheatCategory.Data, true)]
    public static void ResetMinigameTutorial(MiniGame game)
    {
        if (game)
        {
            game.LoadTutorialBoolean();
            game.Tutorial = true;
        }
    }

    private string tutorialKey
    {
        get
        {
            return "TUTORIAL_" + this.name;
        }
    }

    public int ChallengeScore { get; set; }

    public int FinalScore { get; set; }
    public bool isChallenge { get; private set; }

    private ELRENOR.PlayerData.ProfileBool _tutorial;
    public bool Tutorial
    {
        get
        {
            LoadTutorialBoolean();
            return _tutorial.Value;
        }
        set
        {
            LoadTutorialBoolean();
            _tutorial.Value = value;
        }
    }

    /// <summary>
    /// Built lazily and only once; the tutorial defaults to on until something clears it.
    /// </summary>
    public void LoadTutorialBoolean()
    {
        _tutorial = _tutorial ?? new ELRENOR.PlayerData.ProfileBool(tutorialKey, true);
    }

    public override int GetMaxMoodGain()
    {
        return ScriptableObjectSingleton<GameParameters>.Instance.maxMoodGainForMiniGame;
    }

    public void Run(Customer customer, bool isChallenge)
    {
        GameEventSystem.Events.aboutToOpenMinigame.Invoke(this);

        this.isChallenge = isChallenge;
        ChallengeScore = 0;

        // instance of the minigame in the scene
        _gameInstance = GameObject.Instantiate(_minigamePrefab) as ITHMinigame;
        // initialisation of the game instance
        _gameInstance.Initialize(SelectPreset(), this, customer);
        // start the minigame 
        GameEventSystem.Events.miniGameStarted.Invoke(this);
    }

    /// <summary>
    /// SelectPreset return the MiniGamePreset to show instead of the first level flag of LevelBalancing.
    /// </summary>
    /// <returns></returns>
    protected MiniGamePreset SelectPreset()
    {
        var level = ELRENOR.Singleton<LevelScheduler>.Instance.CurrentLevel;

        // The played flag is saved when the preset is chosen, so quitting during the intro still
        // skips it next time.
        if (FirstStartMinigame != null && !ELRENOR.PlayerData.HasKey(WasMinigamePlayedKey))
        {
            //first launch
            PlayerData.SaveInt(WasMinigamePlayedKey, 1);
            return FirstStartMinigame;
        }

        //found at witch index in the list the current selected LevelBalancing is
        for (int i = 0; i < _levelPresets.Length; i++)
        {
            if (level == _levelPresets[i].balancing)
            {
                //select a preset
                var preset = _levelPresets[i].presets.GetElementAtRandomIndex();
                if (preset != null)
                {
                    Debug.Log("Selected preset " + preset.name);
                    return preset;
                }
            }
        }
        //check if the first index has any valid presets in _levelPresets and return
        var firstPres = _levelPresets.FirstOrDefault(presets => presets.presets.Length > 0);
        return firstPres?.presets[0];
    }
}
