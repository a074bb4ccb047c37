/*
 * Attaches a serialized CameraSettings to a camera's GameObject, where CameraSettings.GetForCamera
 * and GetSettingsHolder look it up.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class CameraSettingsHolder : MonoBehaviour {
    [SerializeField, InlineProperty] private CameraSettings _cameraSettings;

    public CameraSettings Settings {
        get => _cameraSettings;
        set => _cameraSettings = value;
    }
}
