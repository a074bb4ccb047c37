using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

namespace SylaZo.Scripts.Objectives
{
    /// <summary>
    /// This is just a workaround. Do not base other objectives on this as it destroys many principles of objective design.
    /// only use it if one interaction point is used for multiple objectives
    /// </summary>
    public class FixCreateMultipleObjectiveTH : FixCreateObjective
    {
        /// <summary>
        /// Shared across every instance so several objectives on one interaction point fill one
        /// total gauge.
        /// </summary>
        private static int _workDurationTotal;
        private static int _workedTimeTotal;

        void Awake()
        {
            // Each instance adds its own duration when it wakes; the total is only complete after
            // all have woken.
            _workDurationTotal += workDuration;
        }

        private void OnDestroy()
        {
            // Destroying any one instance resets the shared totals for all of them.
            _workedTimeTotal = 0;
            _workDurationTotal = 0;
        }

        public override IEnumerator Work(CharacterBehaviour worker)
        {
            if (!workGauge)
            {
                workGauge = WorkGauge.Create(gaugePoint.WorldPosition);
                workGauge.transform.parent.SetParent(transform);

                    workGauge.SetProgress(0);
                    currentState = 0;
                    workedTime = 0;
                
            }

            while (workedTime < workDuration)
            {
                yield return new WaitForEndOfFrame();

                // Time is counted in whole milliseconds truncated per frame.
                workedTime += (int) (Time.deltaTime * 1000);
                float localProgress = (float)workedTime / workDuration;
                // Example: with 5 states and half the work done, the state is 2.
                currentState = (int)(localProgress * (states.Length - 1));
                
                SetLocalProgress(localProgress);
                
                // Adds the same truncated milliseconds as the local time so local and shared
                // progress stay in step.
                _workedTimeTotal += (int) (Time.deltaTime * 1000);
                float totalProgress = (float)_workedTimeTotal / _workDurationTotal;
                SetProgress(totalProgress);

                // Work stops early when the worker has another state queued; worked time is kept
                // for the next call.
                if (worker.StateQueueCount() > 1)
                {
                    yield break;
                }
            }
            
            currentState = states.Length - 1; // the last state is non-linear and rounding errors could keep it from ever being fully set
            DestroyImmediate(workGauge.gameObject);
            ShowObjects(true);
            // Only ends the objective once the shared time covers every instance's duration.
            if (_workedTimeTotal >= _workDurationTotal)
            {
                End(true, false);
            }
        }

        private void SetLocalProgress(float progress)
        {
            workGauge.SetProgress(progress);
            InvokeProgressEvents(progress);
        }
        
        /// <summary>
        /// Drives the shared gauge, sound and progress event with total progress, while
        /// SetLocalProgress drives only this instance's work gauge.
        /// </summary>
        public override void SetProgress(float progress)
        {
            SetGaugeProgess(progress);
            PlaySFXProgress(progress);
            GameEventSystem.Events.objectiveProgress.Invoke(this);
        }
    }
}
