/*
 * Singleton exposing an in-game cheat that flips the FX object on or off, based on whether it is
 * active in the hierarchy.
 */
using ELRENOR;
using UnityEngine;

public class ToggleFXObject : MiveRix.Singleton<ToggleFXObject>
{
    [SerializeField] private GameObject _fxObject;

    [CheatFunction(CheatCategory.InGame, true)]
    static void ToggleFX()
    {
        Instance.Toggle();
    }

    private void Toggle()
    {
        _fxObject.SetActive(!_fxObject.activeInHierarchy);
    }
}
