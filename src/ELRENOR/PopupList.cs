/*
 * ScriptableObject asset holding serialized references to the game's menu windows and popups, plus
 * a UI blocker and a list of popup scene paths. Most entries are public fields tagged with
 * BaseWindowAttribute and are read directly by other code. The present and past end-of-shift
 * result popups are private instead and are reached only through a method that picks one by level
 * time.
 */
namespace ELRENOR {
	using UnityEngine;
	using SylaZo.Scripts.UI.PastRankUI;
    using SylaZo.Scripts.UI.MainMenu.Achievements;
    using SylaZo.Scripts.UI.WorldMap;
    using UI.ResultScreen;

    /// <summary>
    /// This ScriptableObject houses a library of all Popups.
    /// </summary>
    public class PopupList : ScriptableObject {
		/// <summary>
		/// Each of these public fields is serialized by Unity and assigned on the asset in the
		/// inspector; an unassigned field reads as null.
		/// </summary>
		[BaseWindowAttribute] public PauseMenu pauseMenu;
		[BaseWindowAttribute] public EndOfShiftPopup endOfShiftPopup;
		[BaseWindowAttribute] public EndOfChallengePopup endOfChallengePopup;
		[BaseWindowAttribute] public BuyUpgradePopup buyUpgradePopup;
		[BaseWindowAttribute] public WorldMapLevelPopup worldMapLevelPopup;
		[BaseWindowAttribute] public WorldMapChallengePopup worldMapChallengePopup;
		[BaseWindowAttribute] public TMPPopupDialog dialogPopup;
		[BaseWindowAttribute] public TrophyRoomPurchasePopup TrophyRoomPurchasePopup;
		[BaseWindowAttribute] public TMPInputDialog inputPopup;
		[BaseWindowAttribute] public SurveyPopup surveyPopup;
		[BaseWindowAttribute] public MainMenuWindow mainMenuWindow;
		[BaseWindowAttribute] public CreditsWindow creditsWindow;
		[BaseWindowAttribute] public ProfileWindow profileWindow;
		[BaseWindowAttribute] public LanguageWindow languageWindow;
		/// <summary>
		/// These two are kept private so callers go through GetResultsPopupForTime rather than
		/// choosing a field themselves.
		/// </summary>
		[SerializeField] private EndOfShiftPresentPopup endOfShiftPopupPresent;
		[SerializeField] private EndOfShiftPastPopup endOfShiftPopupPast;
		/// <summary>
		/// SerializeField adds nothing to a public field, which Unity serializes anyway; these
		/// behave like the other entries.
		/// </summary>
		[SerializeField, BaseWindowAttribute] public PastRankMenu pastRankMenu;
		[SerializeField, BaseWindowAttribute] public AchievementsOverlay AchievementsOverlay;
		[BaseWindowAttribute] public WorldMapPresentLevelPopup WorldMapPresentLevelPopup;
        [BaseWindowAttribute] public WorldMapPastLevelPopup WorldMapPastLevelPopup;
        [BaseWindowAttribute] public UnlockGatePopup UnlockGatePopup;

        public UI_Blocker Blocker;
		public ScenePath[] popupScenes;

        /// <summary>
        /// Returns the past popup when isPastLevel is true and the present one otherwise. Both
        /// fields are returned as ResultScreenPopup, and either may be null if it was not assigned
        /// on the asset.
        /// </summary>
        public ResultScreenPopup GetResultsPopupForTime(bool isPastLevel) {
            if (isPastLevel)
            {
                return endOfShiftPopupPast;
            } else
            {
                return endOfShiftPopupPresent;
            }
        }
	}
}
