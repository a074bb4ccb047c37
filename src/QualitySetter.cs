/*
 * Logs, then sets Unity's quality level to index 0 when the component starts.
 */
using UnityEngine;
using ELRENOR;

public class QualitySetter : ELRENORMono {
    void Start() {
        Debug.Log("Entering quality setters".InYellow());
        Debug.Log("Setting quality settings to level 0".InYellow());
        QualitySettings.SetQualityLevel(0);
    }
}
