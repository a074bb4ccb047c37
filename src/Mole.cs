/*
 * Drives one mole through show, hide and click using animator triggers, and reports to its parent
 * ChallengeWhackAMole. Show starts a timer that calls Hide after the parent's delayBeforeMoleHide.
 * Hide or Onclicked notifies the parent, then waits out the current animation before marking the
 * mole hidden. The clicked flag ignores further clicks once the mole is hit or leaving.
 * SetParentChallenge must run before Show or Hide.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;

public class Mole : ELRENORMono
{
	/// <summary>
	/// The hashes are computed once and shared by every mole.
	/// </summary>
	protected static int showTriggerHash = Animator.StringToHash("Show");
	protected static int hideTriggerHash = Animator.StringToHash("Hide");
	protected static int foundTriggerHash = Animator.StringToHash("Found");
	protected static int fastHideTriggerHash = Animator.StringToHash("FastHide");

	[NotNull("Missing object reference for property.")] [SerializeField]
	protected Animator myAnimator;
	[SerializeField]
	protected Pointable myPointable;

	protected ChallengeWhackAMole parentChallenge;

	protected bool clicked;
	protected bool hidden;

	protected Coroutine selfHideCoroutine;
	protected Coroutine waitForEndOdAnimationCoroutine;

	public void SetParentChallenge(ChallengeWhackAMole challenge)
	{
		parentChallenge = challenge;
	}

	public void FastHide()
	{
		clicked = true;
		hidden = true;

		myAnimator.SetTrigger(fastHideTriggerHash);
	}

	public void Show()
	{
		clicked = false;
		hidden = false;

		myAnimator.SetTrigger(showTriggerHash);
		SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.mousePopsSFX, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);

		// Restarts the timer, so a timer from an earlier show can't hide this appearance early.
		if (selfHideCoroutine != null)
		{
			StopCoroutine(selfHideCoroutine);
		}
		selfHideCoroutine = StartCoroutine(SelfHide());

		// Stops a pending wait, so an earlier hide can't mark this newly shown mole hidden.
		if (waitForEndOdAnimationCoroutine != null)
		{
			StopCoroutine(waitForEndOdAnimationCoroutine);
		}
	}

	protected IEnumerator SelfHide()
	{
		yield return new WaitForDurationInLevel(parentChallenge.delayBeforeMoleHide);
		Hide();
	}

	public void Hide()
	{
		clicked = true;
		if (selfHideCoroutine != null)
		{
			StopCoroutine(selfHideCoroutine);
		}

		myAnimator.SetTrigger(hideTriggerHash);

		// The parent may show another mole now; this one is not hidden yet, so it is not picked.
		parentChallenge.OnMoleStartsHiding(this);

		if (waitForEndOdAnimationCoroutine != null)
		{
			StopCoroutine(waitForEndOdAnimationCoroutine);
		}

		waitForEndOdAnimationCoroutine = StartCoroutine(WaitForEndOdAnimation());
	}

	public bool IsHidden()
	{
		return hidden;
	}

	public void Onclicked()
	{
		// Ignores a mole that was already hit or is already hiding.
		if (clicked)
			return;

		clicked = true;
		if (selfHideCoroutine != null)
		{
			StopCoroutine(selfHideCoroutine);
		}
		myAnimator.SetTrigger(foundTriggerHash);

		parentChallenge.OnMoleStartsHiding(this);

		if (waitForEndOdAnimationCoroutine != null)
		{
			StopCoroutine(waitForEndOdAnimationCoroutine);
		}

		waitForEndOdAnimationCoroutine = StartCoroutine(WaitForEndOdAnimation());

		SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.mouseCatchedSFX, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
		GameEventSystem.Events.moleFound.Invoke(transformCached);
	}

	protected IEnumerator WaitForEndOdAnimation()
	{
		// Waits for the length of the state that layer 0 is in when the coroutine starts.
		yield return new WaitForSeconds(myAnimator.GetCurrentAnimatorStateInfo(0).length);

		hidden = true;
	}
}
