/*
 * Asset for a sticker group: its display name, a thumbnail and its ordered list of stickers.
 */
using System.Collections.Generic;
using UnityEngine;

public class StickerGroup : ScriptableObject {
    public string displayName;
    public Sprite thumbnail;
    public List<StickerData> stickers;
}
