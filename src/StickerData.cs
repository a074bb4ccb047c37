/*
 * Asset describing one sticker: its sprite, its diamond price and the stars needed to unlock it.
 */
using UnityEngine;

public class StickerData : ScriptableObject {
    public Sprite StickerImage;
    public int diamondPrice;
    public int starsRequired;
}
