/*
 * Holds one collectable optional as set up in the inspector: its sprite, localization keys,
 * reaction minigame choices, currency value, spawn range and museum image size. Found and seen
 * state lives in PlayerData under keys ending in the item's index in OptionalsSetup's list, so
 * that index is its saved identity. DisplayName, Description and DynastyName localize on every
 * read, while Name returns the raw key.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;

[Serializable]
public class Optionals : IMuseumObject
{
    /// <summary>
    /// Marks indexes 0 through Count-1 as found, under the same keys IsOptionalFound reads.
    /// </summary>
    [CheatFunction(CheatCategory.Data, true, CustomMenuDisplay = "Unlock all Optionals")]
    private static void CheatUnlockAllOptionals()
    {
        for (int i = 0; i < OptionalsSetup.Instance.Optionals.Count; i++)
        {
            PlayerData.SaveInt("OptionalFound_" + i, 1);
        }
    }

    /// <summary>
    /// Marks only the first count indexes as found; a count above the list size also writes keys
    /// that no optional reads.
    /// </summary>
    [CheatFunction(CheatCategory.Data, true, CustomMenuDisplay = "Unlock all Optionals")]
    private static void CheatUnlockOptionals(int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerData.SaveInt("OptionalFound_" + i, 1);
        }
    }

    public string Name
    {
        get
        {
            return _name;
        }
    }

    /// <summary>
    /// Picks a random entry on every read, so two reads can return different types.
    /// </summary>
    public OptionalArtifactReactionMinigameType ReactionMinigame
    {
        get
        {
            return _reactionMinigame.GetRandomElement();
        }
    }

    public MiveRix.RangeInt SpawnAmount
    {
        get { return _spawnAmount; }
    }

    public Sprite Sprite
    {
        get
        {
            return _sprite;
        }
    }

    [Required("!")]
    [PreviewField]
    [TableColumnWidth(30, true)]
    [SerializeField]
    private Sprite _sprite;

    [Required]
    [SerializeField]
    [LocalizedText]
    [DisableIf("IsCurrencyOptional")]
    [VerticalGroup("LocaKeys")]
    [TableColumnWidth(150, true)]
    [LabelWidth(100f)]
    private string _name;

    [Required]
    [SerializeField]
    [LocalizedText]
    [DisableIf("IsCurrencyOptional")]
    [VerticalGroup("LocaKeys")]
    [TableColumnWidth(150, true)]
    [LabelWidth(100f)]
    private string _description;

    [Required]
    [SerializeField]
    [LocalizedText]
    [DisableIf("IsCurrencyOptional")]
    [VerticalGroup("LocaKeys")]
    [TableColumnWidth(150, true)]
    [LabelWidth(100f)]
    private string _dynastyName;

    [EnumList]
    [TableColumnWidth(100, true)]
    [SerializeField]
    private List<OptionalArtifactReactionMinigameType> _reactionMinigame;

    [TableColumnWidth(50, true)]
    [SerializeField]
    private int _currencyValue = 25;

    [SerializeField]
    private MiveRix.RangeInt _spawnAmount = new MiveRix.RangeInt(1,1);

    /// <summary>
    /// Not serialized, so it is false after each load until OptionalsSetup.OnEnable sets it; while
    /// true, the inspector disables the three text keys.
    /// </summary>
    [NonSerialized]
    public bool IsCurrencyOptional;

    [SerializeField]
    private Vector2 _museumImageSize = new Vector2(698, 458);

    /// <summary>
    /// A missing key loads as 0, so an item counts as new until MarkSeen stores 1 for the same
    /// index.
    /// </summary>
    public bool IsNew(int index)
    {
        return PlayerData.LoadInt("NewOptionalFoundSeen_" + index, 0) == 0;
    }

    public string Description
    {
        get
        {
            return ELRENOR.Localization.Localize(_description);
        }
    }

    public string DisplayName
    {
        get
        {
            return ELRENOR.Localization.Localize(_name);
        }
    }

    public string DynastyName
    {
        get
        {
            return ELRENOR.Localization.Localize(_dynastyName);
        }
    }

    public GameObject NewHighlight { get; set; }
    
    /// <summary>
    /// NewHighlight must be assigned before this is called, because it is deactivated without a
    /// check.
    /// </summary>
    public void MarkSeen(int index)
    {
        NewHighlight.SetActive(false);
        PlayerData.SaveInt("NewOptionalFoundSeen_" + index, 1);
    }

    public int CurrencyValue
    {
        get
        {
            return _currencyValue;
        }
        set
        {
            _currencyValue = value;
        }
    }

    public Vector2 MuseumImageSize
    {
        get
        {
            return _museumImageSize;
        }
        set
        {
            _museumImageSize = value;
        }
    }
}
