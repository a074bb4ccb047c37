/*
 * An in-game cheat that toggles the sprite renderer on the scene object named Floor.
 */
using ELRENOR;
using UnityEngine;

public class MiscDebug : MonoBehaviour
{
    [CheatFunction(CheatCategory.InGame)]
    static public void ToogleFloorVisibility()
    {
        var floor = GameObject.Find("Floor").GetComponent<SpriteRenderer>();
        floor.enabled = !floor.enabled;
    }
}
