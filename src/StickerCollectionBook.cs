/*
 * Recolours the shared book material whenever bookColorChanged fires while this object is enabled.
 * Disabling the object drops its subscriptions.
 */
using ELRENOR;
using static ELRENOR.GameEventSystem;
using UnityEngine;

public class StickerCollectionBook : MonoBehaviour {
    [SerializeField] private Material material;

    private void OnEnable() {
        Events.bookColorChanged.AddListener(ChangeColor,this);
    }

    private void OnDisable() {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public void ChangeColor(Color newColor) {
        material.color = newColor;
    }
}
