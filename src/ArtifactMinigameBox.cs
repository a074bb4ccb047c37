using System;
using System.Collections;
using System.Collections.Generic;
using MiveRix;
using UnityEngine;

/// <summary>
/// The box that closes an artifact minigame: it opens, the found object(s) move to its centre along
/// MoveToCenterCurve, then after a short hold it calls back to end the game.
/// </summary>
public class ArtifactMinigameBox : MonoBehaviour
{
    private static readonly int ShowTrigger = Animator.StringToHash("Show");
    private static readonly int CurrencyBool = Animator.StringToHash("Currency");

    [SerializeField] private AnimationCurve _moveToCenterCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    [SerializeField] private Transform _center;
    [SerializeField, Tooltip("Seconds the box stays shown after the objects arrived.")]
    private float _holdDuration = 1.5f;
    [SerializeField] private GameObject _currencyDecoration;
    [SerializeField] private GameObject _artifactDecoration;

    public AnimationCurve MoveToCenterCurve => _moveToCenterCurve;

    public bool IsShowing { get; private set; }

    public void ShowSuccess(Action onDone, Transform found, bool isCurrency)
    {
        // A null object gives an empty list, so only the animation and the hold run.
        ShowSuccess(onDone, found ? new List<Transform> { found } : new List<Transform>(), isCurrency);
    }

    public void ShowSuccess(Action onDone, List<Transform> found, bool isCurrency)
    {
        IsShowing = true;
        if (_currencyDecoration) _currencyDecoration.SetActive(isCurrency);
        if (_artifactDecoration) _artifactDecoration.SetActive(!isCurrency);

        Animator animator = GetComponent<Animator>();
        if (animator)
        {
            animator.SetBool(CurrencyBool, isCurrency);
            animator.SetTrigger(ShowTrigger);
        }

        StartCoroutine(Show(onDone, found));
    }

    private IEnumerator Show(Action onDone, List<Transform> found)
    {
        Vector3 target = _center ? _center.position : transform.position;
        // Starts are taken once; a missing transform uses the target, keeping indices aligned with
        // found.
        var starts = new List<Vector3>(found.Count);
        foreach (Transform t in found)
        {
            starts.Add(t ? t.position : target);
        }

        // The move lasts the curve's own time span; an empty or missing curve skips straight to
        // the snap.
        float duration = _moveToCenterCurve != null && _moveToCenterCurve.length > 0 ? _moveToCenterCurve.GetDuration() : 0f;
        float elapsed = 0f;
        while (elapsed < duration)
        {
            // The curve is sampled in seconds, not 0..1; LerpUnclamped lets values above 1
            // overshoot the centre.
            float k = _moveToCenterCurve.Evaluate(elapsed);
            for (int i = 0; i < found.Count; i++)
            {
                if (found[i])
                {
                    found[i].position = Vector3.LerpUnclamped(starts[i], target, k);
                }
            }
            yield return null;
            elapsed += Time.deltaTime;
        }

        // The loop ends before reaching the curve's end, so objects are placed exactly on the
        // target.
        foreach (Transform t in found)
        {
            if (t) t.position = target;
        }

        // IsShowing stays true through the hold; onDone runs only after it.
        yield return new WaitForSeconds(_holdDuration);
        IsShowing = false;
        onDone?.Invoke();
    }
}
