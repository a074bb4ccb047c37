/*
 * Singleton that owns the tip definitions. It initialises them on enable and on profile selection,
 * ticks the tickable ones every frame, and shows tips one at a time through a queue of open
 * actions. The head of the queue is the tip currently granted: an action runs only when it becomes
 * the head, and Seen removes it and runs the next. While a minigame is open, requests are only
 * queued, and they run once it closes. The escape input check is off while a tip is granted and
 * back on when the queue empties or is cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ELRENOR;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Tips
{
    public class TipsTracker : Singleton<TipsTracker>
    {
        [SerializeField]
        private TipDefinition[] tips;

        /// <summary>
        /// Replaced with a new list on every Init.
        /// </summary>
        private List<TickableTipDefinition> activeTips;

        private Coroutine tracking;

        /// <summary>
        /// The head is the granted tip; it stays queued, not dequeued, until Seen.
        /// </summary>
        private Queue<Action> openRequests = new Queue<Action>(2);

        protected override void Awake()
        {
            base.Awake();
            using (var context = GameEventSystem.Context(this))
            {
                try
                {
                    var events = (EventHolder) context;
                    events.onClearLevel.AddListener(ClearRequests);
                    events.onProfileSelected.AddListener(OnProfileSelected);
                    events.aboutToOpenMinigame.AddListener(OnOpenMiniGame);
                    events.miniGameClosed.AddListener(OnCloseMiniGame);
                }
                catch (Exception e)
                {
                    // Logs the failure and rethrows it, so Awake still fails.
                    Console.WriteLine(e);
                    throw;
                }
            }
        }

        private void OnProfileSelected(int a)
        {
            Init();
        }

        private void OnDestroy()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        void ClearRequests()
        {
            openRequests.Clear();
            // Seen returns early on an empty queue, so the escape check is restored here instead.
            EscapeInputCheck.Instance.enabled = true;
        }

        [CheatFunction(CheatCategory.Data, true)]
        private static void ResetTips()
        {
            if (!Singleton<TipsTracker>.Instance)
            {
                CheatMessages.Display("No tips tracker instance", 0);
                return;
            }

            Singleton<TipsTracker>.Instance.ResetAllTips();
        }

        [CheatFunction(CheatCategory.Data, true)]
        private static void ShowTips()
        {
            if (!Singleton<TipsTracker>.Instance)
            {
                CheatMessages.Display("No tips tracker instance", 0);
                return;
            }

            Singleton<TipsTracker>.Instance.ShowAllTips();
        }

        [CheatFunction(CheatCategory.Data, true)]
        private static void UnlockTips()
        {
            if (!Singleton<TipsTracker>.Instance)
            {
                CheatMessages.Display("No tips tracker instance", 0);
                return;
            }

            Singleton<TipsTracker>.Instance.UnlockAllTips();
        }

        void UnlockAllTips()
        {
            foreach (var tipDefinition in tips)
            {
                tipDefinition.Unlock();
            }
            // Tip state on GameButton objects is separate from the definitions, so the cheats also
            // update every button found in the scene.
            var gameButtons = FindObjectsOfType<GameButton>();
            foreach (var gameButton in gameButtons)
            {
                gameButton.UnlockTipStatus();
            }
            // Re-initialising makes the now-Done definitions unregister and drop out of ticking.
            Init();
        }

        void ShowAllTips()
        {
            var sb = new StringBuilder();
            for (var index = 0; index < tips.Length; index++)
            {
                var tip = tips[index];
                sb.AppendFormat("{0} : {1})\n", index, tip.ToString());
            }

            sb.AppendLine("Buttons : ");
            var buttons = FindObjectsOfType<GameButton>();
            var c = 0;
            foreach (var gameButton in buttons)
            {
                var tipStatus = gameButton.GetTipStatus();
                if (string.IsNullOrEmpty(tipStatus)) continue;

                sb.AppendFormat("{0} : {1}\n", c++, tipStatus);
            }
            CheatMessages.Display(sb.ToString(), 15f);
        }

        void ResetAllTips()
        {
            foreach (var tipDefinition in tips)
            {
                tipDefinition.Reset();
            }

            var gameButtons = FindObjectsOfType<GameButton>();
            foreach (var gameButton in gameButtons)
            {
                gameButton.ResetTipStatus();
            }

            Init();
        }

        private void OnEnable()
        {
            Init();
        }

        private void Init()
        {
            activeTips = new List<TickableTipDefinition>();
            foreach (var tipDefinition in tips)
            {
                var tickableTipDefinition = tipDefinition as TickableTipDefinition;
                // Init runs on every definition. Only tickable ones whose Init returns true are
                // ticked.
                if (tipDefinition.Init(this) && tickableTipDefinition)
                {
                    activeTips.Add(tickableTipDefinition);
                }
            }

            if (activeTips.Any())
            {
                // The old coroutine is stopped before a new one starts, so no list is ticked twice
                // per frame.
                if (tracking != null)
                {
                    StopCoroutine(tracking);
                }

                tracking = StartCoroutine(Track(activeTips));
            }
        }

        void OnCloseMiniGame(MiniGame game)
        {
            currentGame = null;
            // Requests made during the minigame resume from the head of the queue.
            if (openRequests.Any())
            {
                GrantOpen();
            }
        }

        void OnOpenMiniGame(MiniGame game)
        {
            currentGame = game;
        }

        private IEnumerator Track(List<TickableTipDefinition> tipsDefinitions)
        {
            // Runs until stopped, one Tick per tip per frame.
            while (true)
            {
                foreach (var tipsDefinition in tipsDefinitions)
                {
                    tipsDefinition.Tick();
                }

                yield return null;
            }
        }

        public void RequestOpen(Action openAction)
        {
            openRequests.Enqueue(openAction);
            // During a minigame the request only waits; OnCloseMiniGame grants it.
            if (currentGame) return;
            // A count of 1 means the queue was empty, so this request opens now. Example: A then B
            // request; A opens, B waits, and A's Seen dequeues A and grants B.
            if (openRequests.Count == 1)
            {
                GrantOpen();
            }
        }

        private void GrantOpen()
        {
            EscapeInputCheck.Instance.enabled = false;
            // Peek rather than Dequeue, so the head remains until Seen.
            openRequests.Peek()();
        }

        private MiniGame currentGame;

        /// <summary>
        /// Dequeues the showing hint and opens the next one; calling it with an empty queue does nothing.
        /// </summary>
        public void Seen()
        {
            if (!openRequests.Any()) return;
            openRequests.Dequeue();
            // With a minigame open, the next request waits for OnCloseMiniGame, and the escape
            // check stays disabled.
            if (currentGame && openRequests.Any()) return;
            if (openRequests.Any())
            {
                GrantOpen();
            }
            else
            {
                EscapeInputCheck.Instance.enabled = true;
            }
        }

        [CheatFunction(CheatCategory.Data, true)]
        private static void ShowTipsQueue()
        {
            Instance.DisplayQueue();
        }

        [CheatFunction(CheatCategory.InGame, true)]
        public static void ResetTipsAndSendCheckout()
        {
            Instance.ResetAllTips();
            // Sends a count of 1, the value MultipleCheckout waits for, so that tip can show right
            // after the reset.
            GameEventSystem.Events.endCheckoutSerie.Invoke(1);
        }

        void DisplayQueue()
        {
            CheatMessages.Display(openRequests.Count + " open requests in queue", 15f);
            var i = 0;
            foreach (var request in openRequests)
            {
                var obj = request.Target as Object;
                // Shows the Unity object's name for delegate targets that are Unity objects,
                // otherwise the target's ToString.
                var target = obj ? obj.name : request.Target.ToString();
                CheatMessages.Display(i + " : " + target + "." + request.Method.Name, 15f);
                i++;
            }
        }
    }
}
