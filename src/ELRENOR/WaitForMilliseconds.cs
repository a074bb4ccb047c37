/*
 * Coroutine yield that keeps waiting until TimeExtensions.timeMilli reaches a deadline fixed at
 * construction: the current time plus the given milliseconds.
 */
namespace ELRENOR
{
	using UnityEngine;

	public class WaitForMilliseconds : CustomYieldInstruction
	{
		protected int endTime;
		public override bool keepWaiting => (ELRENOR.TimeExtensions.timeMilli < endTime);

		public WaitForMilliseconds(int milliseconds) {
			endTime = ELRENOR.TimeExtensions.timeMilli + milliseconds;
		}
	}
}
