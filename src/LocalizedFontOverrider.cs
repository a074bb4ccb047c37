/*
 * Swaps a TextMeshProUGUI's font for the one LocalizedFontList gives for the current language, and
 * its shared material for a matching replacement. The swap runs on Start and again whenever
 * localization loads or changes.
 */
using ELRENOR;
using TMPro;
using UnityEngine;

/// <summary>
/// Class used to enable font replacement for Latin languages
/// while retaining a font with well-rendered special characters
/// as a fallback. Intended for use on any text object.
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizedFontOverrider : ELRENORMono
{
    /// <summary>
    /// Captured once in Start, before any swap, so later swaps look up the replacement from the
    /// starting material rather than from one already replaced.
    /// </summary>
    private Material _originalMaterial;
    
    void Start()
    {
        TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();

        // If the component is missing, both the swap and the listener registration are skipped.
        if (text) {
            if (ScriptableObjectSingleton<LocalizedFontList>.Instance) {
                _originalMaterial = text.fontSharedMaterial;
                text.font = ScriptableObjectSingleton<LocalizedFontList>.Instance.FontForLanguage(ScriptableObjectSingleton<Localization>.Instance.CurrentLanguage, text.font);
                Material replacement = ScriptableObjectSingleton<LocalizedFontList>.Instance.MaterialReplacement(_originalMaterial, text.font);
                // A null replacement leaves the current material in place.
                if (replacement != null) {
                    text.fontSharedMaterial = replacement;
                }
            } else {
                Debug.LogWarning("You need a LocalizedFontList to use LocalizedFontOverrider");
            }
            // Listeners are registered even when no LocalizedFontList exists; the handler checks
            // for it again on each call.
            using (var context = GameEventSystem.Context(this)) {
                EventHolder eventHolder = context;
                eventHolder.localizationLoaded.AddListener(OnLocalizationLoaded);
                eventHolder.localizationChanged.AddListener(OnLocalizationLoaded);
            }
        }
    }

    /// <summary>
    /// Repeats the lookup from Start, reusing the material captured there.
    /// </summary>
    private void OnLocalizationLoaded()
    {
        if (ScriptableObjectSingleton<LocalizedFontList>.Instance) {
            TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
            if (text) {
                text.font = ScriptableObjectSingleton<LocalizedFontList>.Instance.FontForLanguage(ScriptableObjectSingleton<Localization>.Instance.CurrentLanguage, text.font);
                Material replacement = ScriptableObjectSingleton<LocalizedFontList>.Instance.MaterialReplacement(_originalMaterial, text.font);
                if (replacement != null) {
                    text.fontSharedMaterial = replacement;
                }
            }
        }
    }
}
