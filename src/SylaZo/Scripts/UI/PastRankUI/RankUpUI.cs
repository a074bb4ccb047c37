using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SylaZo.Scripts.UI.PastRankUI
{
    /// <summary>
    /// The rank-up display: shows the new rank's icon, name and bonus, plays its animation and
    /// holds it for a while before hiding again.
    /// </summary>
    public class RankUpUI : MonoBehaviour
    {
        private static readonly int ShowTrigger = Animator.StringToHash("Show");

        [SerializeField] private GameObject _panel;
        [SerializeField] private Image _rankIcon;
        [SerializeField] private TextMeshProUGUI _rankNameText;
        [SerializeField] private TextMeshProUGUI _bonusText;
        [SerializeField] private Animator _animator;
        [SerializeField, Tooltip("Seconds the new rank stays shown.")]
        private float _showDuration = 3f;

        public bool IsShowing { get; private set; }

        public IEnumerator DoRankUp(PastRankConfig.RankBonusConfig rank, string rankName)
        {
            IsShowing = true;
            // Without a panel, the component's own object is shown.
            GameObject panel = _panel ? _panel : gameObject;
            panel.SetActive(true);

            if (_rankIcon && rank != null)
            {
                _rankIcon.sprite = rank.RankIcon;
            }
            if (_rankNameText)
            {
                // A null name shows as empty text.
                _rankNameText.SetText(rankName ?? "");
            }
            if (_bonusText)
            {
                _bonusText.SetText(rank != null ? rank.ToString() : "");
            }
            if (_animator)
            {
                _animator.SetTrigger(ShowTrigger);
            }

            // WaitForSeconds runs on scaled time, so Time.timeScale stretches or stops the hold.
            yield return new WaitForSeconds(_showDuration);

            if (_panel)
            {
                _panel.SetActive(false);
            }
            // IsShowing goes back to false only when the coroutine runs to its end.
            IsShowing = false;
        }
    }
}
