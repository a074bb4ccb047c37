using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SylaZo.Scripts.UI.PastRankUI
{
    /// <summary>
    /// The past-era rank popup: the list of ranks with their icon, name, required tickets and
    /// bonus, the reached ones marked, and the player's tickets. Opening it marks the first opening
    /// done; closing it brings the rank bar back.
    /// </summary>
    public class PastRankMenu : PopupBaseWindow
    {
        [System.Serializable]
        public class RankLine
        {
            public Image icon;
            public TextMeshProUGUI nameText;
            public TextMeshProUGUI ticketsText;
            public TextMeshProUGUI bonusText;
            public GameObject reachedMark;
        }

        [Header("PastRankMenu")]
        [SerializeField] private RankLine[] _lines = new RankLine[0];
        [SerializeField] private TextMeshProUGUI _currentTicketsText;
        [SerializeField] private TextMeshProUGUI _currentRankText;

        public override void OnOpening()
        {
            base.OnOpening();
            // Refreshed on opening, so the list is current before it is shown.
            Refresh();
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // Written on every opening, with value 1.
            PlayerData.SaveInt("PastRankFirstOpenDone", 1);
        }

        public override void OnClosed()
        {
            if (ConcubineRankUI.Instance)
            {
                // The rank bar is told before the base close runs.
                ConcubineRankUI.Instance.OnPastRankMenuClosed();
            }
            base.OnClosed();
        }

        public void Refresh()
        {
            PastRankConfig config = ScriptableObjectSingleton<PastRankConfig>.Instance;
            int tickets = PastRankManager.GetCurrentTickets();
            int reached = PastRankManager.GetNextRankIndex();

            if (_currentTicketsText)
            {
                _currentTicketsText.SetText(tickets.ToString());
            }
            if (_currentRankText)
            {
                _currentRankText.SetText(Localization.Localize(PastRankManager.GetUnlockedRankName()));
            }

            for (int i = 0; i < _lines.Length; i++)
            {
                RankLine line = _lines[i];
                // Lines beyond the configured ranks hide their icon and leave their texts as they
                // were.
                bool exists = config.RankBonus != null && i < config.RankBonus.Length;
                PastRankConfig.RankBonusConfig rank = exists ? config.RankBonus[i] : null;
                if (line.icon)
                {
                    line.icon.gameObject.SetActive(exists);
                    if (exists) line.icon.sprite = rank.RankIcon;
                }
                if (!exists)
                {
                    continue;
                }
                // When the names array is shorter than the ranks, the name text keeps its previous
                // content.
                if (line.nameText && config.RankNames != null && i < config.RankNames.Length)
                {
                    line.nameText.SetText(Localization.Localize(config.RankNames[i]));
                }
                if (line.ticketsText)
                {
                    line.ticketsText.SetText(rank.RequiredTickets.ToString());
                }
                if (line.bonusText)
                {
                    // The bonus text is the rank config's own ToString.
                    line.bonusText.SetText(rank.ToString());
                }
                if (line.reachedMark)
                {
                    line.reachedMark.SetActive(i < reached);
                }
            }
        }
    }
}
