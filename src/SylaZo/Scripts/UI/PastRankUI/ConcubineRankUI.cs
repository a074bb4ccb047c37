/*
 * Shows past-rank progress as a rank icon, a fill image and a count of stamps still needed for the
 * next rank. Tickets are split into a persistent count read in Awake from PastRankManager and a
 * temporary count added during play, and UpdateConcubineUI turns their sum into progress within
 * the current rank. IncreaseStampsByOne animates the fill for each stamp and, when the requirement
 * is reached, runs RankUp, which plays the rank-up popup and recomputes the bar; the
 * _waitForRankUpDone flag makes later stamp coroutines wait until that is over. Tapping the bar
 * opens the rank menu and fades the main panel out, and OnPastRankMenuClosed fades it back in.
 */
using System.Collections;
using DG.Tweening;
using ELRENOR;
using MiveRix;
using TMPro;
using UI.ResultScreen;
using UnityEngine;
using UnityEngine.UI;

namespace SylaZo.Scripts.UI.PastRankUI {
    public class ConcubineRankUI : MiveRix.Singleton<ConcubineRankUI> {

        [SerializeField]
        private ParticleSystem _stampReceivedVFX;
        [SerializeField]
        private ParticleSystem _rankUpVFX;

        [Header("References")]
        [SerializeField]
        private Image _currentRankIcon;
        [SerializeField]
        private Image _rankFillImage;
        [SerializeField]
        private float _fillDuration;
        [SerializeField]
        private TextMeshProUGUI _missingStarsText;
        [SerializeField]
        private RankUpUI _rankUpUI;
        [SerializeField]
        private bool _rankPopupDestoryBlocker;

        [SerializeField]
        private CanvasGroup _mainPanelGroup;

        // maps the current fill amount [0,1] to the number of tickets when the current level has been reached
        private AnimationCurve _fillCurve;
        private AnimationCurve _invertFillCurve;
        private Button _rankBarButton;

        private float _fillSpeed;
        private float _fadeDuration = 1.5f;

        private bool _show;

        private int _requiredTicketsForNextRank;
        private int _ticketsForCurrentRank;
        private int _persistentTickets;
        private int _temporaryTickets;

        private bool _waitForRankUpDone;

        protected override void Awake() {
            base.Awake();
            _fillCurve = new AnimationCurve();
            _invertFillCurve = new AnimationCurve();
            // Rate per second that moves a full bar in _fillDuration seconds; a zero duration
            // gives infinity, so the fill jumps straight to its target.
            _fillSpeed = 1 / _fillDuration;

            _temporaryTickets = 0;
            _persistentTickets = PastRankManager.GetCurrentTickets();

            // Runs before Start, so the bar is computed even when Start then hides the object
            // because ranks are disabled.
            UpdateConcubineUI();
        }

        void Start() {
            _show = PastRankConfig.RanksEnabled;
            // With ranks disabled the object is deactivated, and the button and event setup are
            // skipped.
            if (!_show) {
                gameObject.SetActive(false);
                return;
            }

            _rankBarButton = GetComponent<Button>();
            _rankBarButton.onClick.AddListener(OpenPastRankMenu);

            gameObject.SetActive(true);
            using (GameEventSystem.Context(this)) {
                var events = GameEventSystem.Events;
                events.artifactPuzzleComplete.AddListener(AttemptShowing);
            }
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        public IEnumerator IncreaseStampsByOne() {
            if (!_show) {
                yield break;
            }

            // Queued stamps wait here while a rank-up popup is running.
            yield return new WaitUntil(() => _waitForRankUpDone == false);

            if (_stampReceivedVFX) {
                _stampReceivedVFX.Play();
            }

            // Both counters grow together: the temporary count keeps the session total for later
            // recomputation, and the current-rank count drives the fill.
            _temporaryTickets++;
            _ticketsForCurrentRank++;
            // E.g. 3 of 5 tickets gives a target fill of 0.6, and the loop raises fillAmount by
            // _fillSpeed per second each frame until it reaches that target.
            var newFill = Mathf.Clamp01((float)_ticketsForCurrentRank / _requiredTicketsForNextRank);
            while (_rankFillImage.fillAmount < newFill) {
                _rankFillImage.fillAmount = Mathf.Clamp01(_rankFillImage.fillAmount + _fillSpeed * Time.deltaTime);
                yield return null;
            }

            if (_ticketsForCurrentRank == _requiredTicketsForNextRank) {
                // The flag is set before the rank-up starts, so any other stamp coroutine blocks
                // at the WaitUntil until RankUp clears it.
                _waitForRankUpDone = true;
                yield return StartCoroutine(RankUp());
            } else {
                _missingStarsText.text = (_requiredTicketsForNextRank - _ticketsForCurrentRank).ToString();
            }
        }

        public IEnumerator IncreaseStampsBy(int amount) {
            // Runs the stamps one after another, each finishing its fill and any rank-up before
            // the next one starts.
            for (int i = 0; i < amount; i++) {
                yield return IncreaseStampsByOne();
            }
        }

        public Vector3 GetRankIconCenteredPosition() {
            var rectTransform = _currentRankIcon.GetComponent<RectTransform>();
            var position = rectTransform.GetPosition(CoordinateSystem.AsChildOfCanvas, true);
            var canvas = rectTransform.GetCanvas();

            // Shifts the position by half the canvas size, e.g. a 1080×1920 canvas subtracts (540,
            // 960).
            return position - canvas.sizeDelta * 0.5f;
        }

        private void AttemptShowing(ArtifactSetup artifact) {
            // Toggles visibility while ranks are shown, hiding an active bar and showing an
            // inactive one; with ranks off it always deactivates the object.
            gameObject.SetActive(_show && !gameObject.activeSelf);
        }

        private void UpdateConcubineUI() {
            // Ticket total of the rank before the next one, which progress is counted from; e.g.
            // thresholds of 10 and 15 with 12 tickets held show 2 of 5, with 3 still needed.
            var currentTickets = PastRankManager.GetRequiredTicketsForRank(PastRankManager.GetNextRankIndex() - 1);
            _ticketsForCurrentRank = _persistentTickets + _temporaryTickets - currentTickets;

            // The requirement is refreshed only when a next rank exists; at the last rank the text
            // showing the stamps still needed is hidden.
            if (PastRankManager.GetNextRankIndex() < PastRankConfig.Instance.RankBonus.Length)
            {
                _requiredTicketsForNextRank = PastRankManager.GetRequiredTicketsForNextRank() - currentTickets;
            }
            else
            {
                 _missingStarsText.gameObject.SetActive(false);
            }

            _rankFillImage.fillAmount = (float)_ticketsForCurrentRank / _requiredTicketsForNextRank;
            _missingStarsText.text = (_requiredTicketsForNextRank - _ticketsForCurrentRank).ToString();
            _currentRankIcon.sprite = PastRankManager.GetCurrentRank().RankIcon;

            CreateFillCurves();
        }

        private void CreateFillCurves() {

            // Adds one key per ticket count, from the requirement down to 0, in both directions,
            // e.g. a requirement of 4 maps fractions 1, 0.75, 0.5, 0.25 and 0 to 4, 3, 2, 1 and 0.
            for (var i = _requiredTicketsForNextRank; i >= 0 ; i--) {
                var normalized = i / (float)_requiredTicketsForNextRank;
                _fillCurve.AddKey(normalized, i);
                _invertFillCurve.AddKey(i, normalized);
            }
        }

       

        private IEnumerator RankUp() {
            _missingStarsText.text = "0";
            var rankBonusConfig = PastRankManager.GetCurrentRank();

            // Takes the name at the next rank index minus one and localizes it before the popup is
            // shown.
            var nextLegionName = PastRankConfig.Instance.RankNames[PastRankManager.GetNextRankIndex() - 1];
            var translatedLegionName = Localization.Localize(nextLegionName);

            Debug.Log(rankBonusConfig + " " + translatedLegionName);
            yield return StartCoroutine(_rankUpUI.DoRankUp(rankBonusConfig, translatedLegionName));

            // Recomputes the bar for the new rank after the popup coroutine ends; clearing the
            // flag afterwards lets the waiting stamps proceed.
            UpdateConcubineUI();

            if (_rankUpVFX) {
                this._rankUpVFX.Play();
            }

            _waitForRankUpDone = false;
        }

        private void OpenPastRankMenu() {
            // Taps are ignored while popup input is blocked; the block set here is lifted 0.1 s
            // after the menu window reports it has opened.
            if (PopupBaseWindow.BlockInput) {
                return;
            }

            PopupBaseWindow.BlockInput = true;
            PopupBaseWindow popup = PopupManager.PopWindow<PastRankMenu>(PopupManager.popupList.pastRankMenu);
            popup.OnWindowOpenend += () => {
                popup.DelayExec(0.1f, () => {
                    PopupBaseWindow.BlockInput = false;
                });
            };

            if (_mainPanelGroup) {
                _mainPanelGroup.DOFade(0.0f, 0.5f);
            }

            if (_rankPopupDestoryBlocker) {
                PopupManager.DestroyBlocker();
            }
        }

        public void OnPastRankMenuClosed() {
            if (_mainPanelGroup) {
                _mainPanelGroup.DOFade(1.0f, 0.5f);
            }
        }
    }
}
