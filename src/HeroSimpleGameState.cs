/*
 * The hero works a station with this state while a simple game runs. begin creates a yield
 * instruction that waits for a simple game to finish and subscribes to gesture progress.
 * WaitForEndOfWork plays the station's timed animation, waits for the game to end, then stops the
 * gesture animation if one took over, or the station animation otherwise. Gesture progress scrubs
 * a hero animation to the gesture's own progress.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;
using Random = UnityEngine.Random;

public class HeroSimpleGameState : WorkState<Station>
{
	/// <summary>
	/// keepWaiting stays true until the first simpleGameFinished of any game, and then the
	/// instruction removes its own listener.
	/// </summary>
	class EndOfGameYieldInstruction : CustomYieldInstruction
	{
		private bool _keepWaiting;
		public override bool keepWaiting => _keepWaiting;
		public EndOfGameYieldInstruction()
		{
			GameEventSystem.Events.simpleGameFinished.AddListener(OnSimpleGameFinished,this);
			_keepWaiting = true;
		}

		private void OnSimpleGameFinished(SimpleGame simpleGame)
		{
			GameEventSystem.Events.simpleGameFinished.RemoveListener(OnSimpleGameFinished);
			_keepWaiting = false;
		}
	}
	

	private EndOfGameYieldInstruction workYield;

	private TimedAnimation? gestureAnimation;
	
	protected override IEnumerator WaitForEndOfWork()
	{
		Character character = _context.Character;
		myParam.timedAnimation.StartPlayOn(character);
		yield return workYield;
		yield return gestureAnimation != null ? gestureAnimation.Value.Stop(character) :  myParam.timedAnimation.Stop(character);
	}

	public override void begin()
	{
		workYield = new EndOfGameYieldInstruction();
		GameEventSystem.Events.onGestureProgress.AddListener(OnGestureProgress, this);
		base.begin();
		// Cleared after base.begin so each run starts with no gesture animation.
		gestureAnimation = null;
	}

	public override void update(float deltaTime)
	{
		Debug.Log("Update");
		base.update(deltaTime);
	}

	public override void end()
	{
		GameEventSystem.Events.onGestureProgress.RemoveListener(OnGestureProgress);
		gestureAnimation = null;
	}
	
	private void OnGestureProgress(BaseGesture gesture)
	{
		if (!gesture.heroAnimation.HasClip())
			return;
		Character character = _context.Character;
		// The first gesture that has a clip starts its animation. Later gestures only set its
		// progress, even when they come from a different gesture.
		if (gestureAnimation == null)
		{
			gestureAnimation = gesture.heroAnimation;
			gestureAnimation.Value.StartPlayOn(character);
		}
		gestureAnimation.Value.SetAdvance(character, gesture.AnimProgess);
	}
}
