/*
 * Describes one purchasable upgrade: its price, localized text, sprites, child objects to switch
 * on and off, bonuses, and a balloon position and size. Picking a RectTransform in the inspector
 * runs CopyFrom, which copies its anchored position and size into the overwrite and then clears
 * the field.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;

[System.Serializable]
public class ShopUpgrade : ScriptableObject
{
    public int price;
    [LocalizedText]
    public string title;
    [TextArea]
    [LocalizedText]
    public string description;
    public Sprite popupPreview;
    public Sprite inGameSprite;

    public List<string> childrenToActivate;
    public List<string> childrenToDeactivate;
    public Sprite newShopOutlineSprite;
    public Sprite balloonSprite;

    public PositionSizeOverwrite BalloonPositionSizeOverwrite;
    [ShowInInspector, OnValueChanged("CopyFrom")]
    [NonSerialized] public RectTransform CopyOverwriteFromRectTransform;

    public List<Bonus> bonuses;

    void CopyFrom(RectTransform value)
    {
        BalloonPositionSizeOverwrite = new PositionSizeOverwrite();
        BalloonPositionSizeOverwrite.Position = value.anchoredPosition;
        BalloonPositionSizeOverwrite.Size = value.sizeDelta;
        CopyOverwriteFromRectTransform = null;
    }

}
