/*
 * Asset for a product: the sprite for the tray and balloons, a position and size override, and
 * whether it can be deleted by click.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Sirenix.OdinInspector;

public class Product : ScriptableObject
{
    [PreviewField(150)]
    [Tooltip("Represents the Product in the tray and the balloons.")]
    public Sprite sprite;

    public PositionSizeOverwrite PositionSizeOverwrite;
    [NonSerialized]
    [OnValueChanged(nameof(CopyFrom))]
    [ShowInInspector]
    public RectTransform CopyOverwriteFromRectTransform;

    /// <summary>
    /// Assigning a RectTransform in the inspector copies its anchored position and size into a new
    /// override, then clears the field again.
    /// </summary>
    void CopyFrom(RectTransform value)
    {
        PositionSizeOverwrite = new PositionSizeOverwrite();
        PositionSizeOverwrite.Position = value.anchoredPosition;
        PositionSizeOverwrite.Size = value.sizeDelta;
        CopyOverwriteFromRectTransform = null;
    }

    [Tooltip("If this is set to true, the Product cannot be deleted in the tray.")]
    public bool DeleteByClick = true;

}
[System.Serializable]
public class PositionSizeOverwrite
{
    public Vector2 Position;
    public Vector2 Size;
}
