/*
 * Runs a whack-a-mole round over the Mole components found under this object. Each frame, Play
 * rebuilds the hidden list and shows a random hidden mole while fewer than simultaneousMoles are
 * up. A mole that hides or is clicked calls OnMoleStartsHiding, which shows a replacement at once.
 * The active flag blocks those callbacks while OnEnable resets the moles and after Play ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using Random = UnityEngine.Random;

public class ChallengeWhackAMole : ChallengeBase
{
	[SerializeField]
	protected int simultaneousMoles = 2;
	public int delayBeforeMoleHide = 3000;

	protected bool active;

	protected Mole[] moles;
	protected int nbMoles;

	readonly List<Mole> hiddenMoles = new List<Mole>();

	protected override void OnEnable()
	{
		base.OnEnable();

		moles = GetComponentsInChildren<Mole>();
		active = false;
		nbMoles = moles.Length;

		foreach (Mole mole in moles)
		{
			mole.SetParentChallenge(this);
			mole.FastHide();
		}

		active = true;
	}

	protected override  void Initialize()
	{
		base.Initialize();

		//---We need to clear the pointable list to make sure the Mole will only be Pointable during show
		PointerManager.ClearPointableList();
	}

	protected override IEnumerator Play(LevelComposition level)
	{
		WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

		while (isRunning){
			RefreshHiddenMoles();

			// A mole still playing its hide animation is not yet hidden, so it counts as up. For
			// example, 5 moles with 4 hidden and simultaneousMoles 2 leaves 1 up, so one more is
			// shown.
			if (nbMoles - hiddenMoles.Count < simultaneousMoles)
				ShowAMole();

			yield return waitForEndOfFrame;
		}

		active = false;
		foreach (Mole mole in moles)
			mole.FastHide();

		SendFinishedEvent();

	}

	protected void RefreshHiddenMoles()
	{
		hiddenMoles.Clear();

		int i = nbMoles;
		while (--i >= 0){
			if (moles[i].IsHidden())
				hiddenMoles.Add(moles[i]);
		}
	}

	protected void ShowAMole()
	{
		if (hiddenMoles.Count == 0)
			return;

		Mole mole = hiddenMoles[Random.Range(0, hiddenMoles.Count)];
		mole.Show();
		hiddenMoles.Remove(mole);
	}

	public void OnMoleStartsHiding(Mole mole)
	{
		if (!active)
			return;

		// The calling mole has not set hidden yet, so it can't be picked as its own replacement.
		RefreshHiddenMoles();
		ShowAMole();
	}
}
