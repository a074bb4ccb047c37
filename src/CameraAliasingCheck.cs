/*
 * Switches this camera's post-processing antialiasing on or off. On a listed device it is forced
 * off once at enable. Otherwise it follows the current quality level and each later quality change
 * until the component is disabled.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using ELRENOR;

public class CameraAliasingCheck : MonoBehaviour {
    public string[] excludedDevices;
    PostProcessingBehaviour ppBehaviour;
	
    void OnEnable() {
        // Get a reference to the PPBehaviour for AA mode switching on performance level
        ppBehaviour = GetComponent<PostProcessingBehaviour>();
		
        bool exclude = false;
        foreach (string dStr in excludedDevices) {
            // Case-insensitive substring match, so an entry "abc" matches a model string
            // "XYZ-ABC-2".
            if (SystemInfo.deviceModel.ToUpper().Contains(dStr.ToUpper())) {
                exclude = true;

                if (ppBehaviour) {
                    ppBehaviour.profile.antialiasing.enabled = false;
                }
            }
        }
        // Excluded devices get no quality listener, so their antialiasing stays off.
        if (!exclude) {
            using (GameEventSystem.RegisteringContext context = GameEventSystem.Context(this)) {
                EventHolder events = (EventHolder)context;
                events.OnQualitySet.AddListener(
                    OnQualitySet);
            }
            OnQualitySet(PerformanceManager.CurrentQuality);
        }
    }

    void OnDisable() {
        GameEventSystem.UnregisterFromAllEvents(this);
    }
	
    // Handle graphics quality changes
    private void OnQualitySet(PerformanceManager.Quality quality) {
        if (ppBehaviour) {
            // On only from High upward, comparing the enum's integer values, so this relies on the
            // enum's order.
            ppBehaviour.profile.antialiasing.enabled = (int)quality >= (int)PerformanceManager.Quality.High;
        }
    }
}
