/*
 * Runs the optional lipstick step of the makeup game as a state machine. Once IsReady holds, it
 * pans the camera to a fixed point, swaps in the face material and shows a helper sprite. A click
 * right of x = 0.03 starts painting. During painting the negated mouse x is pushed to a global
 * shader float that only ever increases. Painting ends when that value exceeds 0.1, which hides
 * the helper and reports the tutorial done.
 */
using System;
using DG.Tweening;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;

public class Lipstick : MinigameWinBehaviourStateMashine<MakeupMinigame,Lipstick.LipstickState>
{
	public enum LipstickState
	{
		Wait,
		Zoom,
		WaitForPaint,
		Paining,
		Done
	}

    private static readonly int Step3 = Animator.StringToHash("Step3");
    [SerializeField] [Required] private Material _faceMaterial = null;
    [SerializeField] [Required] private Renderer _faceRenderer = null;
	[SerializeField] private Transform _cameraPos = default;
	[Required] [SerializeField] private SpriteRenderer _helperSprite = default;
    [SerializeField] private float _tweenDuration = 0.3f;

	private Tweener _tween;

    //shader magig to remove the "red" lipstick,
    // instead we fill the mask between 0 and 1
    // and also make sure to never reverse
    readonly int _lipstickPosXid = Shader.PropertyToID("_LipstickPosX");
    /// <summary>
    /// Starts at float.MinValue so the first Mathf.Max simply takes the current progress.
    /// </summary>
    private float _maxLipstickValue = float.MinValue;

	protected override LipstickState InitialState => LipstickState.Wait;
    public override bool IsDone => State == LipstickState.Done;

    protected override void Awake()
    {
        base.Awake();
        _helperSprite.enabled = false;
    }

	protected override LipstickState GetNextState()
	{
		var oldState = State;
		switch (oldState)
		{
			case LipstickState.Wait:
				// Presets that skip lipstick finish immediately.
				if (!_minigame.Preset.DoLipstick)
				{
					return LipstickState.Done;
				}

				if (IsReady)
				{
					return LipstickState.Zoom;
				}

				break;
			case LipstickState.Zoom:
                // _tween is nulled by the delayed callback set up on entering Zoom, which ends
                // this wait.
                if (_tween == null)
                    return LipstickState.WaitForPaint;
                
				break;
			case LipstickState.WaitForPaint:

				//if left mouse and board clicked
				if (Input.GetMouseButtonDown(0) && -_minigame.MouseWorldSpacePosition.x < -0.03f)
				{
					return LipstickState.Paining;
				}

				break;
			case LipstickState.Paining:
				float progress = GetProgress(out var complete);
				
                // Keeps the running maximum, so moving the mouse back never un-paints: progress
                // values 0.05 then 0.02 both send 0.05.
                progress = _maxLipstickValue = Mathf.Max(_maxLipstickValue, progress);
                
                Shader.SetGlobalFloat(_lipstickPosXid,progress);

				if (complete)
				{
					return LipstickState.Done;
				}

				break;
			case LipstickState.Done:
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}

		return State;
	}

	protected override void OnStateChange(LipstickState oldState, LipstickState newState)
	{
		switch (newState)
		{
			case LipstickState.Zoom:
                _helperSprite.enabled = true;
				_faceRenderer.material = _faceMaterial;
                Shader.SetGlobalFloat(_lipstickPosXid,-1000); //make sure to start at one side
                
				// SetUpdate(true) runs the camera tween on unscaled time.
				_tween = _minigame.Camera.transform.DOMove(_cameraPos.position, _tweenDuration).SetUpdate(true);
				this.DelayExec(_tweenDuration,
					() =>
					{
						//we need to schedule an completed, cause we are tweening with unscaled time
						_tween.Complete();
						_tween = null;
					}, false, false);
				
				// The tutorial object is shown only the first time, tracked by a saved key; the
				// Step3 trigger is sent every time.
				if (!PlayerData.HasKey("MinigameTutDone_Lipstick"))
				{
					_minigame.TutorialAnimation.gameObject.SetActive(true);
					PlayerData.SaveInt("MinigameTutDone_Lipstick", 1);
				}

                _minigame.TutorialAnimation.SetTrigger(Step3);
				break;
			case LipstickState.Wait:
				break;
			case LipstickState.WaitForPaint:
				break;
			case LipstickState.Paining:
				break;
			case LipstickState.Done:
				_helperSprite.enabled = false;

				_minigame.TutorialDone();
				break;
		}
	}

	private float GetProgress(out bool complete)
	{
		float progress = -_minigame.MouseWorldSpacePosition.x;

		// With the mouse at x = -0.2, progress is 0.2 and painting is complete.
		complete = progress > 0.1f;
		
		Debug.Log(progress);
		return progress;
	}
}
