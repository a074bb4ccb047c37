/*
 * Caches the child gate button and spline renderers, and initializes the splines on Start.
 */
using PellaNo;
using ELRENOR;
using SylaZo.Scripts.UI.MapSplines;
using UnityEngine;

public class WorldmapPage : MonoBehaviour {
    private THWorldMapGateButton _gateButton;
    private MapSplineRenderer[] _mapSplines;
    private void Awake() {
        _gateButton = GetComponentInChildren<THWorldMapGateButton>();
        _mapSplines = GetComponentsInChildren<MapSplineRenderer>();
    }

    private void Start() {
        foreach (var m in _mapSplines) {
            m.Initialize(); 
        }
    }

    /// <summary>
    /// A page with no gate checks gate 2, and gate 0 always returns true. Any other gate checks the
    /// gate before it; for example, gate 2 checks gate 1.
    /// </summary>
    public bool IsPreviousGateBought() {
        if (_gateButton == null) {
            return IAPManager.IsGateBought(2);
        }
        
        if (_gateButton.GateIndex == 0) {
            return true;
        } else {
            return IAPManager.IsGateBought(_gateButton.GateIndex - 1);
        }
    }

}
