/*
 * Cinematic character behaviour: enabling it builds a fresh state machine with move and idle
 * states and an empty parameter queue. Each tick advances the machine and, while both facial
 * expressions are set, blends them by attention. A finished action pops the next queued param, or
 * goes idle when the queue is empty. CinematicMoveTo changes state directly, bypassing the queue,
 * and pointer and highlight calls reach every material control.
 */
using System.Collections.Generic;

using ELRENOR.Core;

using Prime31.StateKit;

using Sirenix.OdinInspector;

using UnityEngine;

[CharacterWizard("Character_", prefix:"Cine")]
public class CinematicCharacter : CharacterBehaviour
{
    [Header("CinematicCharacter")]
    [HideInInspector]
    public SimpleInstancedMaterialControl[] materialControlers;
	[Space(6)]

    protected FacialExpression facialExpressionFrom = null;
    protected FacialExpression facialExpressionTo = null;
    protected float fromPercent = 1;
    protected float toPercent = 0;
    protected float currentAttention = 0;
    
    public override void OnActionFinished()
    {
        if(_stateQueue.Count > 0)
        {
            // Each finished action pops exactly one param, so an enqueued sequence plays in order,
            // one per call.
            BaseParam param = _stateQueue.Dequeue();
            _machine.changeState(param);
        }
        else
        {
            OnEmptyQueueAfterActionFinished();
        }
    }

    /// <summary>
    /// Subclasses may override this; by default the character goes idle once nothing is queued.
    /// </summary>
    protected virtual void OnEmptyQueueAfterActionFinished()
    {
        _machine.changeState<IdleState>();
    }
    
    public override float Speed
    {
        get 
        {
            // cineSpeed stays -1 until CinematicMoveTo gets a positive speed and is never reset,
            // so later moves keep it.
            if(cineSpeed > 0)
            {
                return cineSpeed;
            }
            return base.Speed;
        }
    }

    float cineSpeed = -1;
    protected override void OnEnable()
    {
        base.OnEnable();

        // Rebuilt on each enable because the base OnDisable ends the current state and drops the
        // machine.
        _machine = new SKStateMachine<CharacterBehaviour>(this);
        _machine.addState(new CineMoveToState());
        _machine.addState(new IdleState());
        _stateQueue = new Queue<BaseParam>();

        if(LevelScheduler.skipIntro)
        {
            SetLookAtCamera();
        }
    }

    public override void CinematicMoveTo(Vector3 position, float speed = -1)
    {
        if(speed > 0)
        {
            cineSpeed = speed;
        }
        CineMoveToParam param = new CineMoveToParam(position, NavmeshPoint.SpaceParam.WorldSpace);
        _machine.changeState(param);
    }
    
    protected override void Tick()
    {
        _machine.update(Time.deltaTime);

        if (facialExpressionFrom != null && facialExpressionTo != null)
        {
            // InverseLerp clamps attention into 0..1 between toPercent and fromPercent; with the
            // defaults 0 and 1, an attention of 0.25 passes 0.25 to Settings.Lerp.
            Character.SetCurrentFacialExpressionSettings(FacialExpression.Settings.Lerp(facialExpressionTo.settings, facialExpressionFrom.settings, Mathf.InverseLerp(toPercent, fromPercent, currentAttention)));
        }
    }

    public void SetAttention(float attention)
    {
        currentAttention = attention;
    }

    public void SetFacialExpressionFrom(FacialExpression facialExpression)
    {
        facialExpressionFrom = facialExpression;
    }

    public void SetFacialExpressionTo(FacialExpression facialExpression)
    {
        facialExpressionTo = facialExpression;
    }

    public void StopLerpBetweenFromToExpressions()
    {
        facialExpressionFrom = null;
        facialExpressionTo = null;
    }

    public void SetFromPercent(float from)
    {
        fromPercent = from;
    }

    public void SetToPercent(float to)
    {
        toPercent = to;
    }

    public void OnPointerEnter()
    {
        GameParameters gameParams = GameParameters.Instance;
        // Counts down from the last index; the pre-decrement ends the loop after index 0, so an
        // empty array does nothing.
        int i = materialControlers.Length;
        while (--i >= 0)
        {
            materialControlers[i].FadeInEmission(gameParams.materialHighlightEmission, gameParams.materialHighlightFadeSpeed);
        }
    }

    public void OnPointerExit()
    {
        GameParameters gameParams = GameParameters.Instance;
        int i = materialControlers.Length;
        while (--i >= 0)
        {
            materialControlers[i].FadeOutEmission(gameParams.materialHighlightEmission, gameParams.materialHighlightFadeSpeed);
        }
    }

    public void HighlightBlink()
    {
        int i = materialControlers.Length;
        while (--i >= 0)
        {
            materialControlers[i].HighlightBlink();
        }
    }

    public virtual void StopHighlightBlink()
    {
        int i = materialControlers.Length;
        while (--i >= 0)
        {
            materialControlers[i].StopHighlightBlink();
        }
    }
}
