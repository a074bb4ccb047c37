/*
 * Single asset that holds every sticker group and the book colour list, plus static helpers over
 * player save data. Purchase is an int flag keyed by the sticker's asset name plus "_purchased".
 * Placement is a saved StickerPosition keyed by the name plus "_placed", and the presence of that
 * key alone means the sticker is placed, so removal deletes the key. The book colour is saved as
 * an index into bookColors.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

public class StickerManager : ScriptableObjectSingleton<StickerManager> {
    public StickerGroup[] groups;
    public List<Color> bookColors;

    /// <summary>
    /// Groups are walked in order and their stickers in list order, so a sticker listed in two
    /// groups appears twice.
    /// </summary>
    public StickerData[] AllStickers(bool purchasedOnly = false) {
        List<StickerData> stickers = new List<StickerData>();
        foreach (var group in groups) {
            foreach (var stickerData in group.stickers) {
                if (!purchasedOnly || HasPurchasedSticker(stickerData)) {
                    stickers.Add(stickerData);
                }
            }
        }

        return stickers.ToArray();
    }

    public StickerData AnySticker() {
        return groups.GetElementAtRandomIndex().stickers.ToArray().GetElementAtRandomIndex();
    }

    //Player save
    public static bool HasPurchasedSticker(StickerData stickerData) {
        return PlayerData.LoadInt(stickerData.name + "_purchased") == 1;
    }

    public static void PurchaseSticker(StickerData stickerData) {
        PlayerData.SaveInt(stickerData.name + "_purchased", 1);
    }

    public static bool IsPlaced(StickerData stickerData) {
        return PlayerData.HasKey(stickerData.name + "_placed");
    }

    public static void PlaceSticker(StickerData stickerData, StickerPosition position) {
        PlayerData.SaveObject(stickerData.name + "_placed", position);
    }

    public static StickerPosition GetStickerPosition(StickerData stickerData) {
        StickerPosition defaultPosition = new StickerPosition(Vector3.back, 0);
        var obj = PlayerData.LoadObject(stickerData.name + "_placed", defaultPosition);
        return obj as StickerPosition;
    }

    public static void RemoveSticker(StickerData stickerData) {
        PlayerData.Delete(stickerData.name + "_placed");
    }

    public static void SaveBookColor(Color newColor) {
        var colorIndex = Instance.bookColors.IndexOf(newColor);
        PlayerData.SaveInt("BookColorIndex",colorIndex);
    }

    public static Color GetBookColor() {
        // Until a choice has been saved, index 0 (the first listed colour) is used.
        var colorIndex = PlayerData.LoadInt("BookColorIndex",0);
        return Instance.bookColors[colorIndex];
    }

    [Serializable]
    public class StickerPosition {
        /// <summary>
        /// The components are kept as plain floats and rebuilt into a Vector3 by Position().
        /// </summary>
        private float position_x;
        private float position_y;
        private float position_z;
        public int zValue;

        public StickerPosition(Vector3 position, int zValue) {
            this.position_x = position.x;
            this.position_y = position.y;
            this.position_z = position.z;
            this.zValue = zValue;
        }

        public Vector3 Position() {
            return new Vector3(position_x, position_y, position_z);
        }
    }
}
