/*
 * Base for what a finished service does; execution is allowed unless overridden.
 */
using System;

[Serializable]
public abstract class ServiceResult
{
    public abstract void Execute();

    public abstract int GetMaxMoodGain();

	public virtual bool CanExecute()
	{
		return true;
	}
}
