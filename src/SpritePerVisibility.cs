/*
 * Swaps sprites on child SpriteRenderers instead of disabling its object; inactive children are
 * included. In levels where it would be hidden, each originalSprite becomes its newSprite, and in
 * other levels the swap is reversed. It reapplies for the scheduler's current level when an
 * upgrade is bought, the intro starts or a shift starts. Overriding SetInvisible keeps HideAll
 * from turning it off.
 */
using System;
using UnityEngine;
using DG.Tweening;
using ELRENOR.Core;
using ELRENOR;

using Random = UnityEngine.Random;

using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;

public class SpritePerVisibility : LevelVisibility
{
    [Serializable]
    public struct SpriteVisibility
    {
        public Sprite originalSprite;
        public Sprite newSprite;
    };

    public SpriteVisibility[] spriteChanges;

    void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            EventHolder events = GameEventSystem.Events;

            events.upgradeBought.AddListener(_ => ApplyVisibility());
            events.introStarted.AddListener(ApplyVisibility);
            events.startOfShift.AddListener(_ => ApplyVisibility());
        }
    }

    void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public void ApplyVisibility()
    {
        var levelSchdlr = Singleton<LevelScheduler>.Instance;
        this.ApplyVisibilityFor(levelSchdlr.CurrentLevel);
    }

    public override bool ApplyVisibilityFor(LevelBalancing level)
    {
        bool bShoudNotBeVisible = ShouldHide(level);

        var spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
        foreach (var spriteChangeCase in spriteChanges)
        {
            foreach (var sprRend in spriteRenderers)
            {
                // Pairs missing either sprite are skipped.
                if (spriteChangeCase.newSprite && spriteChangeCase.originalSprite)
                {
                    if (bShoudNotBeVisible)
                    {
                        if (spriteChangeCase.originalSprite == sprRend.sprite)
                            sprRend.sprite = spriteChangeCase.newSprite;
                    }
                    else
                    {
                        if (spriteChangeCase.newSprite == sprRend.sprite)
                            sprRend.sprite = spriteChangeCase.originalSprite;
                    }
                }
            }
        }


        // Always false, so ApplyAllVisibilitiesFor never lists this object as wrongly active.
        return false;
    }

    public override void SetInvisible()
    {
        //do not disable gameobject.
    }
}
