/*
 * Runs the digsite clearing minigame by moving a touch collider to the pointer on each press,
 * while the obstacles test that point themselves. At start the collider is parked far away so
 * nothing counts as touched, and after shuffling the tutorial hint is placed on a random obstacle.
 */
using System.Collections;
using ELRENOR;
using MiveRix;
using UnityEngine;

public class ClearDigsiteMinigame : THMinigame<ClearDigsiteMinigameBalancing>
{
    [SerializeField] private Collider2D _touchCollider;

    [SerializeField] private SFX _destroyStone;
    [SerializeField] private SFX _destroyWood;
    
    public override bool IsInfinite => true;
    public Collider2D TouchCollider => _touchCollider;

    public SFX DestroyStone => _destroyStone;
    
    public SFX DestroyWood => _destroyWood;

    protected override void Update()
    {
        base.Update();
        
        if(Input.GetMouseButtonDown(0))
            _touchCollider.transform.position = MouseWorldSpacePosition;
    }

    protected override IEnumerator StartMinigame()
    {
        _touchCollider.transform.position = Vector3.right * 10000;
        ShuffleWinBehaviours();
        TutorialAnimation.transform.position = MinigameWinBehaviours.GetRandomElement().Bounds.center;
        yield return null;
    }
}
