/*
 * Tracker that counts toward maxCount, ending the objective with success when the count reaches it
 * and reporting count / maxCount as progress.
 */
using UnityEngine;

public abstract class CountingDataObjectiveTracker : DataObjectiveTracker
{
	[SerializeField] protected int maxCount;
	protected int count;

	protected override void InitInternal()
	{
		count = 0;
	}

	public override int MaxCount => maxCount;

	protected virtual void Count(int add = 1, bool loadedProgress = false)
	{
		count += add;

		// E.g. maxCount 3, count 2, add 2: count clamps to 3, End(true) runs, and progress 1 is
		// still reported afterwards.
		if (count >= maxCount)
		{
			count = maxCount;
			End(true, loadedProgress);
		}

		if (count < 0)
			count = 0;

		owner.SetProgress(count / (float) (maxCount));
	}
}
