/*
 * Generic button that can hide itself in OnEnable according to its showIn setting, treating an
 * existing LevelScheduler instance as being in game, and that plays its click sound on the
 * world-map mixer group.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.Audio;

public class TakeOffGenericButton : GenericButton
{

    public enum ShowIn
    {
        InGameAndMainMenu,
        OnlyInGame,
        OnlyInMainMenu
    }

    [SerializeField]
    private ShowIn showIn; 
    private void OnEnable()
    {
        // The check runs on each enable, so a button hidden here stays inactive until other code
        // reactivates it.
        switch (showIn)
        {
            case ShowIn.OnlyInGame:
                if (Singleton<LevelScheduler>.Instance)
                {
                    break;
                }
                else
                {
                    gameObject.SetActive(false);
                    break;
                }
            case ShowIn.OnlyInMainMenu:
                if (Singleton<LevelScheduler>.Instance)
                {
                    gameObject.SetActive(false);
                    break;
                }
                break;
            case ShowIn.InGameAndMainMenu:
                break;
            default:
                // Reached only by an undefined enum value, such as a cast integer.
                throw new ArgumentOutOfRangeException();
        }
    }

    protected override SFX GetSFX()
    {
        // An override sound set on the button takes precedence over the shared one.
        return overrideGenericSFX != null ? overrideGenericSFX : ScriptableObjectSingleton<GameParameters>.Instance.genericButtonClickedSFX;
    }

    protected override AudioMixerGroup GetAMG()
    {
        return ScriptableObjectSingleton<GameParameters>.Instance.worldMapAMG;
    }
}
