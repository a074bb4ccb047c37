/*
 * Pooled UI effect that turns its Animator and all its Images on when spawned and off when
 * despawned, so a pooled instance stays idle and invisible until it is reused. Both components are
 * looked up lazily on first access and then cached.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoodDrop_UI : ELRENOR.AutoDespawnPoolableMono
{
    private Animator _animator;
    public Animator Animator
    {
        get
        {
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }
            return _animator;
        }
    }

    private Image[] _images;
    public Image[] Images
    {
        get
        {
            if (_images == null)
            {
                // The array is captured once, so Images added later are not included; the lookup
                // with no arguments also skips Images on inactive children.
                _images = GetComponentsInChildren<Image>();
            }
            return _images;
        }
    }

    public override void OnSpawn()
    {
        base.OnSpawn();
        Animator.enabled = true;
        // Rebind resets the Animator so the animation starts from its initial state on every
        // spawn.
        Animator.Rebind();
        for (int i = 0; i < Images.Length; i++)
        {
            Images[i].enabled = true;
        }
    }

    public override void OnDespawn()
    {
        base.OnDespawn();
        Animator.enabled = false;
        for (int i = 0; i < Images.Length; i++)
        {
            Images[i].enabled = false;
        }
    }
}
