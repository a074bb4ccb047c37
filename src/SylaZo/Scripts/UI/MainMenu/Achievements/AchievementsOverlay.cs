/*
 * Popup that describes one achievement. The Achievement setter writes the localized, upper-cased
 * title and the achieved or unachieved description. Init opens the window and shows the given
 * sprite at 20% alpha when the badge is not unlocked. On closing, the saved NewAchievement flag is
 * cleared once no badge on the achievements screen is still new.
 */
using System.Linq;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SylaZo.Scripts.UI.MainMenu.Achievements
{
    public class AchievementsOverlay : PopupBaseWindow
    {
        [Header("AchievementsOverlay")]
        
        [SerializeField] private TextMeshProUGUI _achievementName;
        [SerializeField] private TextMeshProUGUI _descriptionText;
        [SerializeField] private Image _achievementImage;
       
        /// <summary>
        /// Write-only; it is set before Init, as AchievementBadge does.
        /// </summary>
        public global::Achievements.AchievementDefinition Achievement
        {
            set 
            {
                _achievementName.SetText(Localization.Localize(value.titleLocaId).ToUpperInvariant());
                _descriptionText.SetText(value.Completed ? Localization.Localize(value.achievedDescription) : Localization.Localize(value.unachievedDescription));
            }
        }

        public override void OnClosing()
        {
            base.OnClosing();
            
            if (Singleton<AchievementsScreen>.Instance != null)
            {
                // All returns true for an empty badge list, so the flag is also cleared then.
                if (Singleton<AchievementsScreen>.Instance.Badges.All(b => !b.IsNew))
                {
                    PlayerData.SaveInt("NewAchievement", 0);
                }
            }
        }

        public void Init(Sprite spriteToShow, bool unlocked)
        {
            Open();
            _achievementImage.color = _achievementImage.color.Alpha(unlocked ? 1f : .2f);
            _achievementImage.sprite = spriteToShow;
        }

    }
}
