/*
 * Singleton asset holding the regular, currency, mouse and dummy optionals plus the minigame
 * mapping, and reading or writing found flags in PlayerData. An optional's found key is its
 * position in the regular list, so reordering that list changes which items count as found.
 */
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;
using UnityEngine.Serialization;

public class OptionalsSetup : ScriptableSingleton<OptionalsSetup>
{
    [SerializeField]
    [TableList(AlwaysExpanded = true, ShowPaging = true, ShowIndexLabels = true)]
    private List<Optionals> _optionals;

    [SerializeField]
    [TableList(AlwaysExpanded = true)]
    private List<Optionals> _currencyOptionals;

    [SerializeField]
    private Optionals _mouseOptional;

    [SerializeField]
    private OptionalMinigameDict _minigameMapping;

    [SerializeField]
    private Optionals _dummyOptional;

    /// <summary>
    /// Writes 1 for each index; a duplicate index just rewrites the same key.
    /// </summary>
    public static void SaveOptionalsFound(List<int> optionalIndexesFound)
    {
        foreach (int index in optionalIndexesFound)
        {
            PlayerData.SaveInt("OptionalFound_" + index, 1);
        }
    }

    /// <summary>
    /// Only a stored value of exactly 1 counts as found; an optional not in the list gets index -1
    /// and reads that key.
    /// </summary>
    public static bool IsOptionalFound(Optionals optional)
    {
        int index = Instance._optionals.IndexOf(optional);
        int playerPref = PlayerData.LoadInt("OptionalFound_" + index, 0);
        return playerPref == 1;
    }

    public List<Optionals> CurrencyOptionals
    {
        get
        {
            return _currencyOptionals;
        }
    }

    public Optionals DummyOptional
    {
        get
        {
            return _dummyOptional;
        }
    }

    public OptionalMinigameDict MinigameMapping
    {
        get
        {
            return _minigameMapping;
        }
    }

    public Optionals MouseOptional
    {
        get
        {
            return _mouseOptional;
        }
    }

    public List<Optionals> Optionals
    {
        get
        {
            return _optionals;
        }
    }

    /// <summary>
    /// Flags each currency optional when the asset loads, which disables its localization fields in
    /// the inspector.
    /// </summary>
    private void OnEnable()
    {
        foreach (var currencyOptional in _currencyOptionals)
        {
            currencyOptional.IsCurrencyOptional = true;
        }
    }

    public int GetUnlockedCount()
    {
        return _optionals.Count(IsOptionalFound);
    }
}
