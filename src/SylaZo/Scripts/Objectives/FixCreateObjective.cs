using System.Collections;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

namespace SylaZo.Scripts.Objectives
{
    /// <summary>
    /// An objective the hero fixes or builds by working on it for workDuration ms in total; its
    /// look goes through the states objects, one shown at a time, as the work advances, and a work
    /// gauge shows the progress while he works.
    /// </summary>
    public class FixCreateObjective : BaseObjective
    {
        [Header("FixCreateObjective")]
        [SerializeField, AnchorRef(iconName = "gauge")]
        public AnchorReference gaugePoint;

        [SerializeField, Tooltip("Total work needed, in milliseconds.")]
        public int workDuration = 5000;

        [SerializeField, Tooltip("Looks of the object from first to last; the last one is the fixed or created object.")]
        public GameObject[] states = new GameObject[0];

        protected WorkGauge workGauge;
        protected int workedTime;

        private int _currentState;
        private bool _objectsShown = true;

        public override int MaxCount => 0;

        protected int currentState
        {
            get => _currentState;
            set
            {
                // Clamped into the states range, with 0 when there are none. The setter reapplies
                // the last shown or hidden choice.
                _currentState = states.Length == 0 ? 0 : Mathf.Clamp(value, 0, states.Length - 1);
                ShowObjects(_objectsShown);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            GameEventSystem.Events.startOfShift.AddListener(OnStartOfShift, this);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        private void OnStartOfShift(LevelComposition levelCompo)
        {
            Initialize();
        }

        protected override void Initialize()
        {
            base.Initialize();
            workedTime = 0;
            currentState = 0;
            // currentState = 0 only reapplied the previous visibility; this forces the objects
            // shown.
            ShowObjects(true);
        }

        // Shows only the object of the current state, or hides them all.
        protected void ShowObjects(bool show)
        {
            _objectsShown = show;
            for (int i = 0; i < states.Length; i++)
            {
                if (states[i])
                {
                    states[i].SetActive(show && i == _currentState);
                }
            }
        }

        public override void OnClicked()
        {
            // A finished objective ignores clicks.
            if (IsFinished)
            {
                return;
            }
            base.OnClicked();
            GameEventSystem.Events.objectiveClicked.Invoke(this);
        }

        public override BaseParam[] CreateStateParams()
        {
            return new BaseParam[] { new WorkOnObjectiveStateParam(this) };
        }

        public override IEnumerator Work(CharacterBehaviour worker)
        {
            if (IsFinished)
            {
                yield break;
            }

            if (!workGauge)
            {
                workGauge = WorkGauge.Create(gaugePoint.WorldPosition);
                workGauge.transform.parent.SetParent(transform);
                // Resumed work starts the gauge at the time already worked; Max(1) avoids dividing
                // by zero when workDuration is 0.
                workGauge.SetProgress((float)workedTime / Mathf.Max(1, workDuration));
            }

            while (workedTime < workDuration)
            {
                yield return new WaitForEndOfFrame();
                // Frame time is cut to whole milliseconds, e.g. 16.7 ms counts 16, so work takes
                // slightly longer in real time.
                workedTime += (int)(Time.deltaTime * 1000);
                float progress = Mathf.Clamp01((float)workedTime / Mathf.Max(1, workDuration));
                // Maps progress onto the states, e.g. 0.5 with 5 states gives 2; the last state
                // comes only at progress 1.
                currentState = (int)(progress * (states.Length - 1));
                workGauge.SetProgress(progress);
                SetProgress(progress);

                // Another queued order interrupts the work; the worked time is kept.
                if (worker.StateQueueCount() > 1)
                {
                    yield break;
                }
            }

            // Also reached at once when workDuration is 0 or less; with no states, -1 is clamped
            // to 0.
            currentState = states.Length - 1;
            Destroy(workGauge.gameObject);
            workGauge = null;
            ShowObjects(true);
            End(true);
        }
    }
}
