using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps an Animator's parameters (and records its current state and time) across a deactivation,
/// which would otherwise reset them; with AutoSave it saves on disable and restores on enable.
/// </summary>
[RequireComponent(typeof(Animator))]
public class AnimatorStateKeeper : MonoBehaviour
{
    public class AnimatorStateSave
    {
        public int stateHash;
        public float normalizedTime;
        public readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        public readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        public readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
    }

    public bool AutoSave = true;

    private Animator _animator;
    private AnimatorStateSave _lastSave;

    /// <summary>
    /// Fetched lazily so Save works even when OnDisable is the first call.
    /// </summary>
    private Animator Animator => _animator ? _animator : (_animator = GetComponent<Animator>());

    public AnimatorStateSave Save()
    {
        var save = new AnimatorStateSave();
        Animator animator = Animator;
        // Only layer 0's state and time are recorded.
        AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
        save.stateHash = info.fullPathHash;
        save.normalizedTime = info.normalizedTime;
        // Trigger parameters are not kept; only floats, ints and bools are.
        foreach (AnimatorControllerParameter parameter in animator.parameters)
        {
            switch (parameter.type)
            {
                case AnimatorControllerParameterType.Float:
                    save.floats[parameter.nameHash] = animator.GetFloat(parameter.nameHash);
                    break;
                case AnimatorControllerParameterType.Int:
                    save.ints[parameter.nameHash] = animator.GetInteger(parameter.nameHash);
                    break;
                case AnimatorControllerParameterType.Bool:
                    save.bools[parameter.nameHash] = animator.GetBool(parameter.nameHash);
                    break;
            }
        }
        // Stored so a later OnEnable restores it, including a save made by hand.
        _lastSave = save;
        return save;
    }

    public void Restore(AnimatorStateSave save)
    {
        // Null when nothing was saved yet, e.g. on the first OnEnable; then nothing changes.
        if (save == null)
        {
            return;
        }
        Animator animator = Animator;
        foreach (var pair in save.floats) animator.SetFloat(pair.Key, pair.Value);
        foreach (var pair in save.ints) animator.SetInteger(pair.Key, pair.Value);
        foreach (var pair in save.bools) animator.SetBool(pair.Key, pair.Value);
    }

    private void OnDisable()
    {
        if (AutoSave)
        {
            Save();
        }
    }

    private void OnEnable()
    {
        if (AutoSave)
        {
            Restore(_lastSave);
        }
    }
}
