/*
 * Coroutine yield instructions that wait on LevelScheduler.levelTime. WaitForLevelTime waits until
 * an absolute level time, and WaitForDurationInLevel waits for a duration counted from its
 * creation or reset.
 */
using UnityEngine;
using ELRENOR;

	public class WaitForLevelTime : CustomYieldInstruction
	{
        protected int waitForTime;

        public WaitForLevelTime(int time)
        {
            waitForTime = time;
        }

        public virtual WaitForLevelTime Set(int time)
        {
            this.waitForTime = time;
            return this;
        }

        public override bool keepWaiting
        {
            // Waits while the level clock is below the target. CancelWait sets the target to 0,
            // which ends the wait at the next check when levelTime is not negative.
            get { return LevelScheduler.levelTime < waitForTime; }
        }

        public void CancelWait()
        {
            waitForTime = 0;
        }
    }

    public class WaitForDurationInLevel : WaitForLevelTime
    {
        int _startTime;

        public WaitForDurationInLevel(int time) : base(Time(time))
        {
            _startTime = LevelScheduler.levelTime;
        }

        public int StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        public int EndTime
        {
            get { return waitForTime; }
            set { waitForTime = value; }
        }

        /// <summary>
        /// End time minus start time; Set moves only the end, so the result may differ from the
        /// constructor's argument.
        /// </summary>
        public int Duration
        {
            get { return waitForTime - StartTime; }
        }

        /// <summary>
        /// Turns a duration into an absolute end time. A negative duration gives 0, so there is no
        /// wait, and a sum that wraps past int.MaxValue is clamped. Example: levelTime 5000 and
        /// time 2000 give 7000.
        /// </summary>
        static int Time(int time)
        {
            if (time < 0)
                return 0;

            time += LevelScheduler.levelTime;

            if (time < 0) // overflow
                time = int.MaxValue;

            return time;
        }

        public override WaitForLevelTime Set(int time)
        {
            // Reads time as a duration from the current level time, not as an absolute time.
            return base.Set(time + LevelScheduler.levelTime);
        }
    }
