/*
 * Measuring-tape state machine. From Wait, a click starts carrying the tape (MoveToStart), which
 * follows the mouse until it comes within _distanceThreashold of the start point. Measure then
 * pulls the tape end toward the mouse, up to _maxTapeLength. Releasing the button drops to
 * WaitForMeasure, and a new click resumes measuring. While the tape stays aligned and long enough
 * in either of those states, a countdown runs and the TargetHighlight grows with it. When the
 * countdown falls below zero the state becomes Done, which makes IsDone true.
 */
using System;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;

public class MeasurementTapeSlider : MinigameWinBehaviourStateMashine<OptionalArtifactMeasurementTapeMinigame, MeasurementTapeSlider.ObjectState>
{
    public enum ObjectState
    {
        Wait,
        MoveToStart,
        WaitForMeasure,
        Measure,
        Done
    }


    [SerializeField, Required] private Transform _tapeSlider;

    [SerializeField] private float _distanceThreashold = .1f;
   
    [SerializeField] private float _maxTapeLength      = .4f;
   
    [SerializeField] private float _measureCountdown   = 1;

    [SerializeField] private TargetHighlight _targetPoint;

    private Vector3 _initialPosition;
    private Vector3 _startPosition;
    private Vector3 _endPosition;
    private float   _initialTargetSize;
    private float   _countdown;

    protected override ObjectState InitialState => ObjectState.Wait;

    public override bool IsDone => State == ObjectState.Done;

    protected override void Awake()
    {
        base.Awake();
        _initialPosition = transform.position;
    }

    /// <summary>
    /// Called by the minigame at start with the artifact's start and end points. It also records
    /// the target's starting scale.
    /// </summary>
    public void Setup(Vector3 startPos, Vector3 endPos, float verticalPos)
    {
        transform.position = transform.position.WithY(verticalPos);
        transform.position = _initialPosition;
        _startPosition              = startPos;
        _endPosition                = endPos;
        _initialTargetSize          = _targetPoint.transform.localScale.x;
    }

    protected override ObjectState GetNextState()
    {
        // This check runs before the switch, so Done can also be reached from WaitForMeasure if
        // the tape end is left in place.
        if(State == ObjectState.Measure || State == ObjectState.WaitForMeasure)
        {
            // The tape must point within 5 degrees of the start-to-end direction and reach past
            // min(distance + 0.1, _maxTapeLength - 0.01). For example, with distance 0.2 and max
            // 0.4 it needs more than 0.3; with distance 0.5 the cap makes it 0.39, which the
            // clamped 0.4 tape can still exceed.
            if(Vector3.Angle(_endPosition - _startPosition, _tapeSlider.position - _startPosition) <
               5 && Vector3.Distance(_startPosition, _tapeSlider.position) >
               Mathf.Min(Vector3.Distance(_startPosition, _endPosition) + .1f, _maxTapeLength - .01f))
            {
                _countdown -= Time.deltaTime;
            }
            else
            {
                // Any frame out of position refills the whole countdown.
                _countdown = _measureCountdown;
            }
            
            // With the default 1-second countdown, holding for 0.25 seconds gives progress 0.25.
            _targetPoint.DoNormalizedProgress(1 - _countdown / _measureCountdown);

            if(_countdown < 0) return ObjectState.Done;
        }

        switch(State)
        {
        case ObjectState.Wait:
            if(IsClicked)
            {
                return ObjectState.MoveToStart;
            }

            return State;
        case ObjectState.MoveToStart:
            // Releasing the button while carrying returns to Wait, whose entry puts the object
            // back at its initial position.
            if(!MouseHeldDown) return ObjectState.Wait;
            transform.position = _minigame.MouseWorldSpacePosition;
            if(Vector3.Distance(_startPosition, transform.position) < _distanceThreashold)
            {
                return ObjectState.Measure;
            }

            return State;
        // The tape base stays at the start point here, so a new click goes straight back to
        // measuring.
        case ObjectState.WaitForMeasure:
            if (IsClicked)
            {
                return ObjectState.Measure;
            }
            return State;
        case ObjectState.Measure:
            MoveTapeSlider(_minigame.MouseWorldSpacePosition);
            if (MouseHeldDown) return State;
            return ObjectState.WaitForMeasure;
        case ObjectState.Done:
            return State;
        default:
            // Only reachable for values outside the declared enum members.
            throw new ArgumentOutOfRangeException();
        }
    }

    protected override void OnStateChange(ObjectState oldState, ObjectState newState)
    {
        switch(newState)
        {
        case ObjectState.Wait:
            transform.position   = _initialPosition;
            _targetPoint.DoNormalizedProgress(0);
            // Moves the target far from view instead of disabling it.
            _targetPoint.transform.position = Vector3.right * 1e6f;
            break;
            case ObjectState.MoveToStart:
                _targetPoint.transform.position = _startPosition;
                // The countdown is refilled on every pickup.
                _countdown = _measureCountdown;
                PlaySFX(_minigame.PickupTape);
                break;
            case ObjectState.WaitForMeasure:
                _targetPoint.DoNormalizedProgress(0);
                // Snaps the base to the start point so that MoveTapeSlider measures from there.
                transform.position = _startPosition;
                _targetPoint.transform.position = _endPosition;
                break;
        case ObjectState.Measure:
            _targetPoint.DoNormalizedProgress( 0);
            transform.position = _startPosition;
            _targetPoint.transform.position = _endPosition;
            _minigame.TutorialDone();
            PlaySFX(_minigame.PlaceTape);
            break;
        case ObjectState.Done:
            // Moves the target far away once measuring is finished.
            _targetPoint.transform.position = Vector3.up * 100000;
            PlaySFX(_minigame.FinishedMeasure);
            break;
        }
    }

    /// <summary>
    /// Aims the object at the mouse and places the tape end along that direction, at the mouse
    /// distance clamped to 0.._maxTapeLength. For example, a mouse 0.6 away with a max of 0.4 puts
    /// the end 0.4 out.
    /// </summary>
    private void MoveTapeSlider(Vector3 mousePos)
    {
        transform.LookAt(mousePos);
        Vector3 dir = mousePos - transform.position;
        float   pullBackDistance = Mathf.Clamp(dir.magnitude, 0, _maxTapeLength);
        _tapeSlider.position = transform.position + dir.normalized * pullBackDistance;
    }

    private bool DoProgress()
    {
        transform.position = _initialPosition.WithX(_minigame.MouseWorldSpacePosition.x);
        
        return transform.position.x > _endPosition.x;
    }
   
}
