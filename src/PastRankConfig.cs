/*
 * Singleton asset describing the rank ladder: one RankBonusConfig per rank with its ticket
 * threshold, bonus, icon and optional outfit, plus rank name keys and the level after which ranks
 * unlock. PastRankManager walks RankBonus in array order and reads RankNames with the same
 * indexes, so the two arrays run in parallel and thresholds are expected to ascend.
 */
using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;

public class PastRankConfig : ScriptableObjectSingleton<PastRankConfig>
{
    /// <summary>
    /// Indexed in step with RankBonus, so RankBonus must not grow beyond these eleven entries.
    /// </summary>
    private string[] _rankNames = new string[] {
        ("GUI_RankName_R01"),
        ("GUI_RankName_R02"),
        ("GUI_RankName_R03"),
        ("GUI_RankName_R04"),
        ("GUI_RankName_R05"),
        ("GUI_RankName_R06"),
        ("GUI_RankName_R07"),
        ("GUI_RankName_R08"),
        ("GUI_RankName_R09"),
        ("GUI_RankName_R10"),
        ("GUI_RankName_R11")
    };

    /// <summary>
    /// True once ScoreSystem holds a result for the UnlockRankAfter level.
    /// </summary>
    public static bool RanksEnabled
    {
        get {
            return ScoreSystem.GetLevelResult(Instance.UnlockRankAfter) != null;
        }
    }

    /// <summary>
    /// Inspector button that saves a cutscene result for the same level RanksEnabled checks.
    /// </summary>
    [Button]
    private void UnlockShowRank()
    {
        ScoreSystem.SaveCutsceneResult(Instance.UnlockRankAfter);
    }

    public string[] RankNames {
        get { return _rankNames; }
    }

    public LevelBalancing UnlockRankAfter { get => _unlockRankAfter; }
    public RankBonusConfig[] RankBonus { get => _rankBonus; set => _rankBonus = value; }

    /// <summary>
    /// The values 0 to 3 index the four-slot array in PastRankManager.GetBonussesForCurrentRank, so
    /// a new member needs a larger array there.
    /// </summary>
    public enum BonusCategory
    {
        MovementSpeed,
        MoodDroppingSpeed,
        WorkingSpeed,
        RestockSpeed
    }

    [System.Serializable]
    public class RankBonusConfig
    {
        [HorizontalGroup("h", 0)]
        [LabelWidth(40)]
        public Bonus Bonus;

        [HorizontalGroup("h2", 30, 0, 10)]
        [LabelWidth(115)]
        public int BonusPercentage;

        [HorizontalGroup("h3", 15, 0, 10)]
        [LabelWidth(80)]
        public bool NewOutfit;

        [HorizontalGroup("h2", 300, 0, 10)]
        [LabelWidth(140)]
        public BonusCategory RankBonusCategory;

        [HorizontalGroup("h3", 450, 0, 30)]
        [LabelWidth(60)]
        public Sprite RankIcon;

        [HorizontalGroup("h", 30, 0, 10)]
        [LabelWidth(105)]
        public int RequiredTickets;

        [ShowIf("NewOutfit")]
        public GameObject CharacterPrefab;

        /// <summary>
        /// Builds a localization key from the category: MovementSpeed with BonusPercentage 10 gives
        /// the key GUI_RankBonus_FasterMovement and the text "+10% " followed by its translation.
        /// Mood dropping replaces the prefix instead of appending to it.
        /// </summary>
        public override string ToString()
        {
            string bonusTypeString = "Faster";

            switch (RankBonusCategory)
            {
                case BonusCategory.MovementSpeed:
                    bonusTypeString += "Movement";
                    break;
                case BonusCategory.RestockSpeed:
                    bonusTypeString += "Restocking";
                    break;
                case BonusCategory.WorkingSpeed:
                    bonusTypeString += "Working";
                    break;
                case BonusCategory.MoodDroppingSpeed:
                    bonusTypeString = "SlowerMoodDropping";
                    break;
            }

            bonusTypeString = Localization.Localize("GUI_RankBonus_" + bonusTypeString);
            return "+" + BonusPercentage + "% " + bonusTypeString;
        }
    }

    [SerializeField]
    [ListDrawerSettings(OnBeginListElementGUI = "DrawRank", OnEndListElementGUI = "EndRank", IsReadOnly = true)]
    private RankBonusConfig[] _rankBonus;

    [SerializeField]
    private LevelBalancing _unlockRankAfter;
}
