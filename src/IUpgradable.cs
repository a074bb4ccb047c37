/*
 * Contract for an object upgraded through the shop: its upgrade list and level, applying a level,
 * display state, shop outline and price-tag data, and accessors for its GameObject and material
 * control.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IUpgradable
{
    List<ShopUpgrade> AvailableUpgrades { get; set; }

    int CurrentUpgradeLevel { get; set; }
 
    bool FullyUpgraded();

    void ApplyUpgradeLevel(int upgrade);

    void DisplayUpgradable(bool display = true);

    bool IsAvailableForGameplay();

    Sprite ShopOutlineSprite { get; set; }

    Vector2 ShopOutlinePosition { get; set; }

    Vector2 ShopPriceTagPosition { get; set; }

    /// <summary>
    /// Rotation is get-only, unlike the settable outline and price-tag positions.
    /// </summary>
    float ShopPriceTagRotation { get; }

    GameObject GetGameObject();

    SimpleInstancedMaterialControl GetMaterialControler();

    string GetIdentifier();
}
