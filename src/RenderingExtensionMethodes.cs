/*
 * GetSettingsHolder returns a camera's CameraSettingsHolder, adding one to the camera's GameObject
 * when none exists, so callers always get a component they can write settings into.
 */
using UnityEngine;

public static class RenderingExtensionMethodes {
    public static CameraSettingsHolder GetSettingsHolder(this Camera camera) {
        var settingsHolder = camera.GetComponent<CameraSettingsHolder>();
        if(settingsHolder != null) {
            return settingsHolder;
        }

        return camera.gameObject.AddComponent<CameraSettingsHolder>();
    }
}
