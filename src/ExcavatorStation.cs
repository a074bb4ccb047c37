/*
 * Spawn station that seats its occupant inside an excavator and drives both the excavator's and
 * the occupant's animations from game events. On arrival, the character is parented to an anchor
 * and starts its work animation. A product request switches it to idle and sets the excavator's
 * empty flag, and customerFinishedWork switches it back. During a configured simple game, each
 * finished gesture fires the next excavator trigger in order. Many handlers clear the occupant's
 * look-at after a short delay, and Update keeps clearing it while the character is seated.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;

public class ExcavatorStation : PersistentCustomerSpawnStation {
    [BoxGroup("ExcavatorStuff")] [SerializeField] private Transform _excavatorAnchor;
    [BoxGroup("ExcavatorStuff")] [SerializeField] private Animator _excavatorAnimator;
    /// <summary>
    /// Each entry pairs a simple game with its excavator triggers in gesture order; the trigger
    /// list needs at least as many entries as the game has gestures, because every gesture advances
    /// the index by one.
    /// </summary>
    [InfoBox("Make sure the delay of the gestures and the duration of the animations match!")]
    [BoxGroup("ExcavatorStuff")] [SerializeField] private List<SinpleGameAnimHolder> _excavatorSimpleGamesAnimSetup;
    [BoxGroup("ExcavatorStuff")] [SerializeField] private TimedAnimation _occupantIdleAnimation;
    [BoxGroup("ExcavatorStuff")] [SerializeField] private TimedAnimation _occupantWorkAnimation;
    [BoxGroup("ExcavatorStuff")] [SerializeField] private Shader _withOutlines;
    [BoxGroup("ExcavatorStuff")] [SerializeField] private Shader _withoutOutlines;
    /// <summary>
    /// Name of an Animator bool, set through SetBool; it is true while a product request is active.
    /// </summary>
    [BoxGroup("ExcavatorStuff")] [SerializeField] private string _excavatorEmptyTrigger = "empty";
    
    /// <summary>
    /// Hashed once so that SetTrigger doesn't look up the string on each call.
    /// </summary>
    private static readonly int ServiceAsked = Animator.StringToHash("serviceAsked");
    
    [Serializable]
    private class SinpleGameAnimHolder {
        public SimpleGame ExcavatorSimpleGame;
        public List<string> ExcavatorGestureAnimTriggers;
    }
    
    /// <summary>
    /// Position in the active game's trigger list; it is reset to 0 whenever a simple game starts.
    /// </summary>
    private int _currentGestureIndex;
    /// <summary>
    /// -1 means no configured simple game is running; the gesture and finish handlers ignore events
    /// while it is -1.
    /// </summary>
    private int _activeSimpleGameIndex = -1;
    /// <summary>
    /// True while the current service is a ProductRequest; OnHeroArrived then leaves the look-at as
    /// it is.
    /// </summary>
    private bool _productRequest;
    /// <summary>
    /// Becomes true 0.1 s after seating, and only from then on does Update clear the look-at each
    /// frame.
    /// </summary>
    private bool _characterInExcavator;

    protected override void OnEnable() {
        base.OnEnable();

        // Every listener receives events from all stations or games, so each handler filters for
        // this station's occupant, its service or its active game.
        GameEventSystem.Events.simpleGameGestureFinished.AddListener(OnSimpleGameGestureFinished, context: this);
        GameEventSystem.Events.simpleGameStarted.AddListener(OnSimpleGameStarted, context: this);
        GameEventSystem.Events.simpleGameFinished.AddListener(OnSimpleGameFinished, context: this);
        GameEventSystem.Events.serviceAsked.AddListener(OnServiceAsked, context: this);
        GameEventSystem.Events.customerFinishedWork.AddListener(OnCustomerFinishedWork, context: this);
        GameEventSystem.Events.heroStartedCustomerInteraction.AddListener(OnHeroArrived, context: this);
    }

    /// <summary>
    /// Acts only for this station's occupant and outside a product request; it clears the look-at
    /// 0.1 s after the interaction starts.
    /// </summary>
    private void OnHeroArrived(Customer arg0) {
        if (arg0 != occupant || _productRequest) return;
        this.DelayExec(0.1f, () => {
            occupant.Character.ClearLookAt();
        });
    }

    /// <summary>
    /// Clears any look-at target set while the character sits in the excavator, on the same frame
    /// it appears.
    /// </summary>
    private void Update() {
        if (occupant != null && _characterInExcavator && occupant.Character.lookAtTarget.HasValue) {
            occupant.Character.ClearLookAt();
        }
    }

    /// <summary>
    /// Moves the occupant from the idle animation back to the work animation and marks the
    /// excavator as not empty.
    /// </summary>
    private void OnCustomerFinishedWork(Customer arg0) {
        if(arg0 != occupant) return;
        this.DelayExec(0.3f, () => {
            occupant.Character.ClearLookAt();
        });
        _occupantIdleAnimation.StopPlayOn(occupant.Character, false);
        _occupantWorkAnimation.StartPlayOn(occupant.Character);
        _excavatorAnimator.SetBool(_excavatorEmptyTrigger, false);
    }

    /// <summary>
    /// A product request switches the occupant to idle and marks the excavator empty; any other
    /// service fires the serviceAsked trigger once instead.
    /// </summary>
    private void OnServiceAsked(StationServiceData arg0) {
        if (arg0.Station != this) return;
        if (arg0.Service is ProductRequest) {
            _productRequest = true;
            _occupantWorkAnimation.StopPlayOn(occupant.Character, false);
            _occupantIdleAnimation.StartPlayOn(occupant.Character);
            _excavatorAnimator.SetBool(_excavatorEmptyTrigger, true);
        } else {
            _productRequest = false;
            _excavatorAnimator.SetTrigger(ServiceAsked);
        }
    }

    private void OnSimpleGameFinished(SimpleGame arg0) {
        // Skips games that OnSimpleGameStarted didn't find in the setup list.
        if (_activeSimpleGameIndex == -1) return;
        _activeSimpleGameIndex = -1;
        this.DelayExec(0.1f, () => {
            occupant.Character.ClearLookAt();
        });
        _occupantWorkAnimation.StartPlayOn(occupant.Character);
    }

    protected override void OnDisable() {
        base.OnDisable();
        
        GameEventSystem.Events.simpleGameGestureFinished.RemoveListener(OnSimpleGameGestureFinished);
        GameEventSystem.Events.simpleGameStarted.RemoveListener(OnSimpleGameStarted);
    }

    private void OnSimpleGameStarted(SimpleGame arg0) {
        // FindIndex returns -1 for a game not in the setup, which turns off the gesture handler
        // for that game. Example: with setup [A, B], starting B gives index 1.
        _activeSimpleGameIndex = _excavatorSimpleGamesAnimSetup.FindIndex(o => o.ExcavatorSimpleGame== arg0);
        _currentGestureIndex = 0;
        
        this.DelayExec(0.1f, () => {
            if (occupant != null) occupant.Character.ClearLookAt();
        });
    }

    private void OnSimpleGameGestureFinished(SimpleGame arg0) {
        if (_activeSimpleGameIndex == -1) return;
        
        this.DelayExec(0.1f, () => {
            occupant.Character.ClearLookAt();
        });
        // The post-increment fires trigger 0 on the first gesture, trigger 1 on the second, and so
        // on.
        _excavatorAnimator.SetTrigger(_excavatorSimpleGamesAnimSetup[_activeSimpleGameIndex].ExcavatorGestureAnimTriggers[_currentGestureIndex++]);
    }

    /// <summary>
    /// Runs after the base arrival handling: seats the character, starts the work animation and
    /// clears the look-at again after 0.3 s.
    /// </summary>
    public override void CustomerHasArrived(Customer customer) {
        base.CustomerHasArrived(customer);
        
        PutCharacterIntoExcavator(customer.Character);
        _occupantWorkAnimation.StartPlayOn(occupant.Character);
        this.DelayExec(0.3f, () => {
            customer.Character.ClearLookAt();
        });
    }
    
    private void PutCharacterIntoExcavator(Character character) {
        var meshRenderers = character.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var meshRenderer in meshRenderers) {
            //New material instance to ignore highlight
            meshRenderer.materials[0] = Instantiate(meshRenderer.material);
            //Disable Outlines because of second mesh
            meshRenderer.materials[0].shader = _withoutOutlines;
        }

        character.ClearLookAt();
        
        // An identity local pose under the anchor means the character's placement, rotation and
        // scale all come from _excavatorAnchor.
        character.characterTransform.parent = _excavatorAnchor;
        character.characterTransform.localPosition = Vector3.zero;
        character.characterTransform.localScale = Vector3.one;
        character.characterTransform.localRotation = Quaternion.identity;
        
        // Delayed, so Update doesn't start clearing the look-at until 0.1 s after seating.
        this.DelayExec(0.1f, () => _characterInExcavator = true);
    }
    
    /// <summary>
    /// Reverses the seating: reparents under the given transform at identity local pose and selects
    /// the outlined shader.
    /// </summary>
    private void PutCharacterBack(Character character, Transform characterTransformParent) {
        character.characterTransform.parent = characterTransformParent;
        character.characterTransform.localPosition = Vector3.zero;
        character.characterTransform.localScale = Vector3.one;
        character.characterTransform.localRotation = Quaternion.identity;

        var meshRenderers = character.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var meshRenderer in meshRenderers) {
            //New material instance to highlight character again while not in excavator
            meshRenderer.materials[0] = Instantiate(meshRenderer.material);
            meshRenderer.materials[0].shader = _withOutlines;
        }
    }
}
