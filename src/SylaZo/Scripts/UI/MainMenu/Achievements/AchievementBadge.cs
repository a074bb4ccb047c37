/*
 * Main-menu badge for one achievement, numbered by the first digit run in its GameObject name. Two
 * saved flags use that number: UnlockedAchievementBadge_N records that the unlock animation has
 * played, and AchievementSeen_N records that the overlay was opened after that. Start picks the
 * locked or unlocked sprite for the overlay. AnimateUnlockBadge runs only for a completed
 * achievement whose unlock flag is not yet saved. Clicking opens the overlay and blocks input
 * until shortly after it has opened.
 */
using System.Collections;
using System.Text.RegularExpressions;
using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using Achievements;
using MiveRix;
using DG.Tweening;

namespace SylaZo.Scripts.UI.MainMenu.Achievements
{
    [RequireComponent(typeof(Button))]
    public class AchievementBadge : MonoBehaviour
    {
        const string UnlockedAchievementBadge = "UnlockedAchievementBadge_";
        [SerializeField][HideInInspector] private bool _locked;

        [SerializeField] [Required] private AchievementDefinition _achievementDefinition;
        [SerializeField] [Required] private Image _lockedImage;
        [SerializeField] [Required] private Image _unlockedImage;
        [SerializeField] [Required] private GameObject _newHighlight;
        private Button _badgeButton;
        private Animator _animator;

        private Sprite _overlaySprite;

        private int _badgeIndex;
        public int BadgeIndex => _badgeIndex;

        #region UnityMethods
        private void Awake()
        {
            _badgeButton = GetComponent<Button>();
            _animator = GetComponentInChildren<Animator>();      
            // The name must contain a run of digits; "Badge12" gives 12.
            _badgeIndex = int.Parse(Regex.Match(name, @"\d+").Value);
            // The unlocked art stays invisible until Start finds the badge already unlocked, or
            // the animator reveals it.
            _unlockedImage.color = _unlockedImage.color.Alpha(0f);           
            _badgeButton.onClick.AddListener(ShowOverlay);
        }
        #endregion
        public void Start()
        {
            _locked = !_achievementDefinition.Completed;
            if (!_locked && HasUnlockedBadge())
            {
                _unlockedImage.color = Color.white;
            }

            // The overlay shows the unlocked art only when the achievement is complete and its
            // unlock animation has been saved.
            _overlaySprite = _locked || !HasUnlockedBadge() ? _lockedImage.sprite : _unlockedImage.sprite;
        }
        public IEnumerator AnimateUnlockBadge()
        {            
            if(_locked || HasUnlockedBadge())
                yield break;
            
            _animator.enabled = true;
            // The saved flag and overlay sprite change half a second after the animator starts.
            yield return new WaitForSeconds(.5f);
            _overlaySprite = _unlockedImage.sprite;
            PlayerData.SaveInt(UnlockedAchievementBadge + _badgeIndex, 1);
        }


        private void ShowOverlay()
        {
            // The shared static flag keeps a second click from opening another popup; it is
            // cleared 0.1 s after the window reports it has opened.
            if (PopupBaseWindow.BlockInput) return;
                
            PopupBaseWindow.BlockInput = true;     
 
            var overlay = PopupManager.PopWindow<AchievementsOverlay>(PopupManager.popupList.AchievementsOverlay);
            overlay.Achievement = _achievementDefinition;
            overlay.Init(_overlaySprite, HasUnlockedBadge());
                
            overlay.OnWindowOpenend += () =>
            {
                overlay.DelayExec(.1f, () => PopupBaseWindow.BlockInput = false);
            };
                
            // A badge only counts as seen once its unlock animation has run, which clears the new
            // highlight for later sessions.
            if(HasUnlockedBadge())
            {
                _newHighlight.SetActive(false);
                GameEventSystem.Events.onAchievementSeen.Invoke(_achievementDefinition);
                PlayerData.SaveInt("AchievementSeen_"+_badgeIndex,1);
            }         
        }

        private bool HasUnlockedBadge() 
        {
            return PlayerData.LoadInt(UnlockedAchievementBadge + _badgeIndex,0)==1;
        }

        public void Init()
        {
            if (_achievementDefinition.Completed)
            {
                // Completed achievements show the highlight until their seen flag is saved.
                _newHighlight.SetActive(PlayerData.LoadInt("AchievementSeen_" + _badgeIndex, 0) == 0);
            }
            else
            {
                _newHighlight.SetActive(false);
            }
        }

        /// <summary>
        /// Read by the overlay when it closes, to decide whether any badge is still new.
        /// </summary>
        public bool IsNew => _newHighlight.activeSelf;
    }
}
