/*
 * ScriptableObject base for trackers: Init stores the owning DataObjective and runs subclass
 * setup, and End shuts the tracker down before passing the outcome to the owner.
 */
using UnityEngine;


public abstract class DataObjectiveTracker : ScriptableObject
{
	protected DataObjective owner;

	protected abstract void InitInternal();
	public abstract void ShutDown();

	public virtual int MaxCount => 0;

	protected void End(bool success, bool loadedProgress = false)
	{
		ShutDown();
		owner.End(success, loadedProgress);
	}

	public void Init(DataObjective dataObjective)
	{
		owner = dataObjective;
		InitInternal();
	}
}
