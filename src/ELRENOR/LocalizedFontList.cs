// Font and material swaps by language: for a language listed in an entry, a text using the entry's
// original font gets its replacement font (and back to the original for other languages).
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace ELRENOR
{
    public class LocalizedFontList : ScriptableObjectSingleton<LocalizedFontList>
    {
        [Serializable]
        public class FontReplacement
        {
            public TMP_FontAsset originalFont;
            public TMP_FontAsset replacementFont;
            public List<SystemLanguage> languages = new List<SystemLanguage>();
        }

        [Serializable]
        public class MaterialEntry
        {
            public Material originalMaterial;
            public TMP_FontAsset font;
            public Material replacementMaterial;
        }

        public List<FontReplacement> fonts = new List<FontReplacement>();
        public List<MaterialEntry> materials = new List<MaterialEntry>();

        public TMP_FontAsset FontForLanguage(SystemLanguage language, TMP_FontAsset currentFont)
        {
            foreach (FontReplacement entry in fonts)
            {
                if (currentFont != null && (entry.originalFont == currentFont || entry.replacementFont == currentFont))
                {
                    return entry.languages.Contains(language) ? entry.replacementFont : entry.originalFont;
                }
            }
            return currentFont;
        }

        // The material to use with font for a text whose material was originalMaterial, or null to keep it.
        public Material MaterialReplacement(Material originalMaterial, TMP_FontAsset font)
        {
            foreach (MaterialEntry entry in materials)
            {
                if (entry.originalMaterial == originalMaterial && entry.font == font)
                {
                    return entry.replacementMaterial;
                }
            }
            return null;
        }
    }
}
