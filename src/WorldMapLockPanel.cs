/*
 * Holds inspector references to a lock image and a panel object.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class WorldMapLockPanel : MonoBehaviour

{
    [SerializeField] private Image lockImage;
    [SerializeField] private GameObject lockPanel;

    void OnEnable()
    {
    }
}
