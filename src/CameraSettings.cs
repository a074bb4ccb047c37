/*
 * Holds per-camera rendering options and works out which options apply to a given camera.
 * GetForCamera first uses settings attached through a CameraSettingsHolder component. Without one,
 * it falls back to one of two shared static defaults, depending on whether the camera renders into
 * a texture. The defaults are single shared instances, so setting their ClearRenderTexture or
 * OverridesUnderlyingCameras changes every camera that falls back to them.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;

[Serializable]
public class CameraSettings {
    public static readonly CameraSettings Default = new CameraSettings() {
        _lightMode = RenderingFeatureRichness.FullLighting,
    };
    public static readonly CameraSettings DefaultRenderTexture = new CameraSettings() {
        _lightMode = RenderingFeatureRichness.NoLighting,
    };

    [SerializeField] private RenderingFeatureRichness _lightMode;
    [SerializeField] private bool _overridesUnderlyingCameras;
    [SerializeField] private Texture _clearRenderTexture;

    /// <summary>
    /// A holder whose Settings is null makes this return null; there is no fallback to a default in
    /// that case.
    /// </summary>
    public static CameraSettings GetForCamera(Camera camera) {
        var settingsHolder = camera.GetComponent<CameraSettingsHolder>();
        if(settingsHolder != null) {
            return settingsHolder.Settings;
        }

        // A camera with a targetTexture gets NoLighting; a camera drawing to screen gets
        // FullLighting.
        if(camera.targetTexture != null) {
            return DefaultRenderTexture;
        }

        return Default;
    }

    public RenderingFeatureRichness LightMode => _lightMode;

    public Texture ClearRenderTexture {
        get => _clearRenderTexture;
        set => _clearRenderTexture = value;
    }

    public bool OverridesUnderlyingCameras {
        get => _overridesUnderlyingCameras;
        set => _overridesUnderlyingCameras = value;
    }
}
