/*
 * ScriptableObject base for one tip. Subclasses hook game events in InternalInit and call
 * RequestOpen with the target's four world corners when their condition is met. Requests go
 * through TipsTracker's queue. Once granted, the tip prefab is popped at once or, for
 * world-map-only tips, after popups stop being prevented. Progress lives in two per-profile
 * booleans keyed by the asset name: Triggered at request time and Done once seen. Seen also
 * advances the tracker queue, so each granted open must end in Seen before later tips can show.
 */
using System.Collections;
using System.Diagnostics;
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

namespace Tips
{
    public abstract class TipDefinition : ScriptableObject
    {
        /// <summary>
        /// Both flags are created lazily from the asset name ("TIP_" and "TriggeredTip_" prefixes),
        /// so renaming the asset reads different stored values.
        /// </summary>
        private PlayerData.ProfileBool done;
        private PlayerData.ProfileBool triggered;

        [SerializeField]
        private Tip tipPrefab;

        [LocalizedText]
        [SerializeField]
        private string message;

        [SerializeField]
        public bool onlyInWorldMap;

        /// <summary>
        /// Set by Init. RequestOpen and Seen dereference it, so a definition must have been
        /// initialised by a tracker first.
        /// </summary>
        protected TipsTracker myTracker;

        /// <summary>
        /// Assigned only by the base DoOpen.
        /// </summary>
        protected Tip _openPopup;

        /// <summary>
        /// Set by OpenOnCustomerStationBalloon. When present, DoOpen rebuilds the click rect from
        /// the balloon's pointable.
        /// </summary>
        protected Balloon balloon;

        public virtual bool Done
        {
            get
            {
                RetrieveDone();
                return done;
            }
            set
            {
                RetrieveDone();
                done.Value = value;
            }
        }

        public virtual bool Triggered
        {
            get
            {
                RetriveTriggered();
                return triggered;
            }
            set
            {
                RetriveTriggered();
                triggered.Value = value;
            }
        }

        private void RetriveTriggered()
        {
            // ??= semantics: the same ProfileBool instance is reused after the first access.
            triggered = triggered ?? new PlayerData.ProfileBool($"TriggeredTip_{name}", false);
        }

        private void RetrieveDone()
        {
            done = done ?? new PlayerData.ProfileBool($"TIP_{name}", false);
        }

        public override string ToString()
        {
            return name.InColor(new Color(1f, 0.6f, 0.7f)) + " " + done + " " + triggered;
        }

        public virtual bool IsActive()
        {
            return !Done;
        }

        public virtual void Reset()
        {
            Done = false;
            Triggered = false;
        }

        public bool Init(TipsTracker tracker)
        {
            // Unregistering first keeps repeated Init calls (enable, profile change, cheats) from
            // stacking listeners. A Done tip returns false and stays unsubscribed.
            GameEventSystem.UnregisterFromAllEvents(this);
            if (!IsActive())
            {
                return false;
            }

            myTracker = tracker;
            using (var context = GameEventSystem.Context(this))
            {
                // The return value only decides, in the tracker, whether a TickableTipDefinition
                // gets ticked.
                return InternalInit(context);
            }
        }

        protected abstract bool InternalInit(EventHolder events);

        [Conditional("DEBUG")]
        protected void Log(string txt)
        {
        }

        protected virtual void RequestOpen(Vector3[] corners)
        {
            // Triggered is set at request time, even if the open then waits in the tracker queue.
            Triggered = true;
            // The closure captures corners and runs when this request reaches the head of the
            // tracker queue.
            myTracker.RequestOpen(() => OpenRequestGranted(corners));
        }

        void OpenRequestGranted(Vector3[] corners)
        {
            if (onlyInWorldMap && WorldMapDayButton_UI.preventPopups)
            {
                // A ScriptableObject cannot run coroutines, so a temporary GameObject hosts the
                // wait. It is destroyed just before opening.
                var obj = new GameObject();
                var starter = obj.AddComponent<CoroutineStarter>();
                starter.StartCoroutine(OpenWhenPopupAreReady(starter, corners));
            }
            else
            {
                DoOpen(corners);
            }
        }

        public virtual void Seen()
        {
            Done = true;
            GameEventSystem.UnregisterFromAllEvents(this);
            myTracker.Seen();
        }

        protected virtual Tip DoOpen(Vector3[] corners)
        {
            var t = PopupManager.PopWindow(tipPrefab);
            // Init places the text, background and arrow from the original corners. If a balloon
            // pointable exists, the same array is then refilled with its corners and only the
            // click rect is reset.
            t.Init(GetMessage(), this, corners);
            if (balloon)
            {
                var p = balloon.GetComponentInChildren<Pointable>(true);
                if (p)
                {
                    p.GetWorldCorners(corners);
                    t.SetClickRect(corners);
                }
            }
            
            _openPopup = t;
            // Subclasses can react to the window opening by overriding TipOnOnWindowOpenend.
            t.OnWindowOpenend += TipOnOnWindowOpenend;

            return t;
        }

        protected virtual void TipOnOnWindowOpenend()
        {
        }

        IEnumerator OpenWhenPopupAreReady(CoroutineStarter starter, Vector3[] corners)
        {
            while (WorldMapDayButton_UI.preventPopups)
            {
                // Polls every 2 real-time seconds, so a paused time scale does not stall the wait.
                yield return new WaitForSecondsRealtime(2);
            }

            Destroy(starter.gameObject);
            DoOpen(corners);
        }


        public virtual string GetMessage()
        {
            return Localization.Localize(message);
        }

        protected void OpenOnCustomerStationBalloon(Customer customer)
        {
            balloon = customer.Character.Balloon;
            balloon.SetOpenCallback(OnBallonOpened);
        }

        void OnBallonOpened()
        {
            var corners = new Vector3[4];
            // Falls back to the service image when the balloon is not a StationBalloon or its
            // stationImage is null.
            var img = (balloon as StationBalloon)?.stationImage;
            if (img == null)
            {
                img = (balloon as ServiceBalloon).serviceImage;
            }

            img.GetComponent<RectTransform>().GetWorldCorners(corners);
            RequestOpen(corners);
        }

        /// <summary>
        /// Builds a square around the head bounds centre in x and y, with a half-side of half the
        /// bounds' diagonal. Example: size (0.3,0.4,0) gives a diagonal of 0.5, so the corners lie
        /// at centre ±0.25. Corners 0 and 2 stay diagonally opposite.
        /// </summary>
        protected void OpenOnCustormerHead(Customer customer)
        {
            var corners = new Vector3[4];
            var b = customer.Character.GetHeadSkinnedMeshRenderer().bounds;
            var magn = b.size.magnitude * 0.5f;
            corners[0] = b.center + new Vector3(-magn, magn);
            corners[1] = b.center + new Vector3(-magn, -magn);
            corners[2] = b.center + new Vector3(magn, -magn);
            corners[3] = b.center + new Vector3(magn, magn);
            RequestOpen(corners);
        }

        /// <summary>
        /// Marks the tip finished without ever showing it, as the tracker's unlock cheat does for
        /// every tip.
        /// </summary>
        public void Unlock()
        {
            Done = true;
            Triggered = true;
        }
    }
}
