// Game texts by id for the current language. The table is StreamingAssets/<tableFile> (CSV: "id"
// then one column per SystemLanguage name), read the first time a text or the language is asked for;
// localizationLoaded is raised on the next frame, localizationChanged when the language changes.
// The chosen language is kept in PlayerPrefs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace ELRENOR
{
    public class Localization : ScriptableObjectSingleton<Localization>
    {
        private const string LanguageKey = "Localization.Language";

        public string tableFile = "Localization.csv";
        public SystemLanguage defaultLanguage = SystemLanguage.English;
        public SystemLanguage[] supportedLanguages;

        /// <summary>
        /// Not serialized, so the asset never stores a loaded table or a chosen language. A null
        /// table means nothing is loaded yet.
        /// </summary>
        [NonSerialized] private Dictionary<string, Dictionary<SystemLanguage, string>> table;
        [NonSerialized] private List<SystemLanguage> tableLanguages;
        [NonSerialized] private bool hasLanguage;
        [NonSerialized] private SystemLanguage currentLanguage;

        public static string Localize(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                // A null or empty id is returned unchanged without loading the table.
                return id;
            }
            return Instance.Get(id);
        }

        public SystemLanguage CurrentLanguage
        {
            get
            {
                EnsureLoaded();
                return currentLanguage;
            }
            set
            {
                EnsureLoaded();
                // Setting the same language again saves nothing and raises no event.
                if (value == currentLanguage)
                {
                    return;
                }
                currentLanguage = value;
                // Stored by enum name, which EnsureLoaded reads back with Enum.TryParse.
                PlayerPrefs.SetString(LanguageKey, value.ToString());
                PlayerPrefs.Save();
                GameEventSystem.Events.localizationChanged.Invoke();
            }
        }

        // Keeps only the supported languages that are also in the given list (the build config).
        public void UpdateLanguageSystems(SystemLanguage[] languages)
        {
            EnsureLoaded();
            var kept = new List<SystemLanguage>();
            // The order of supportedLanguages is kept, and languages found only in the given list
            // are not added.
            foreach (SystemLanguage language in supportedLanguages)
            {
                if (Array.IndexOf(languages, language) >= 0)
                {
                    kept.Add(language);
                }
            }
            supportedLanguages = kept.ToArray();
            // If nothing is kept, the current language stays. Otherwise an unsupported current
            // language changes to defaultLanguage when kept, else to the first kept one, which
            // raises localizationChanged.
            if (supportedLanguages.Length > 0 && Array.IndexOf(supportedLanguages, currentLanguage) < 0)
            {
                CurrentLanguage = Array.IndexOf(supportedLanguages, defaultLanguage) >= 0 ? defaultLanguage : supportedLanguages[0];
            }
        }

        private string Get(string id)
        {
            EnsureLoaded();
            if (table.TryGetValue(id, out Dictionary<SystemLanguage, string> texts))
            {
                // Fallback order is current language, then defaultLanguage, then the id itself. An
                // empty cell counts as missing.
                if (texts.TryGetValue(currentLanguage, out string text) && !string.IsNullOrEmpty(text))
                {
                    return text;
                }
                if (texts.TryGetValue(defaultLanguage, out text) && !string.IsNullOrEmpty(text))
                {
                    return text;
                }
            }
            return id;
        }

        private void EnsureLoaded()
        {
            // The table doubles as the loaded flag. A missing file still leaves an empty table,
            // and the file is not looked for again.
            if (table != null)
            {
                return;
            }
            table = new Dictionary<string, Dictionary<SystemLanguage, string>>();
            tableLanguages = new List<SystemLanguage>();
            string path = Path.Combine(Application.streamingAssetsPath ?? "", tableFile);
            if (File.Exists(path))
            {
                ReadTable(File.ReadAllText(path, Encoding.UTF8));
            }
            else
            {
                Debug.LogWarning("Localization table not found: " + path);
            }

            if (supportedLanguages == null || supportedLanguages.Length == 0)
            {
                // With no configured languages, every language named in the header is supported,
                // or defaultLanguage alone if there is none. Either way supportedLanguages is
                // never empty here, so [0] below exists.
                supportedLanguages = tableLanguages.Count > 0 ? tableLanguages.ToArray() : new[] { defaultLanguage };
            }
            SystemLanguage saved;
            // A language already chosen is kept. The saved one is used only while it is still
            // supported.
            if (!hasLanguage)
            {
                currentLanguage = PlayerPrefs.HasKey(LanguageKey) && Enum.TryParse(PlayerPrefs.GetString(LanguageKey, ""), out saved) && Array.IndexOf(supportedLanguages, saved) >= 0
                    ? saved
                    : (Array.IndexOf(supportedLanguages, defaultLanguage) >= 0 ? defaultLanguage : supportedLanguages[0]);
                hasLanguage = true;
            }
            // Raised a frame later, not from inside the first Localize or CurrentLanguage call
            // that triggered the load.
            MiveRix.SingletonAutoInstance<MiveRix.MonoBehaviourExtensions.DelayExecInstance>.Instance.StartCoroutine(RaiseLoadedNextFrame());
        }

        private static IEnumerator RaiseLoadedNextFrame()
        {
            yield return null;
            GameEventSystem.Events.localizationLoaded.Invoke();
        }

        private void ReadTable(string text)
        {
            List<List<string>> rows = ParseCsv(text);
            if (rows.Count == 0)
            {
                return;
            }
            var columns = new List<SystemLanguage?>();
            // Header cells that are not SystemLanguage names stay as null slots so later columns
            // keep their language. For example, "id,English,Notes,French" gives [English, null,
            // French].
            for (int c = 1; c < rows[0].Count; c++)
            {
                SystemLanguage language;
                bool known = Enum.TryParse(rows[0][c].Trim(), out language);
                columns.Add(known ? language : (SystemLanguage?)null);
                if (known)
                {
                    tableLanguages.Add(language);
                }
            }
            for (int r = 1; r < rows.Count; r++)
            {
                List<string> row = rows[r];
                // Rows with an empty id are skipped. A repeated id keeps its last row.
                if (row.Count == 0 || string.IsNullOrEmpty(row[0]))
                {
                    continue;
                }
                var texts = new Dictionary<SystemLanguage, string>();
                // Cells beyond the header width are ignored, and a short row simply lacks the
                // later languages.
                for (int c = 1; c < row.Count && c - 1 < columns.Count; c++)
                {
                    if (columns[c - 1].HasValue)
                    {
                        // Cells are stored untrimmed.
                        texts[columns[c - 1].Value] = row[c];
                    }
                }
                table[row[0]] = texts;
            }
        }

        // RFC 4180 style: commas separate fields, quoted fields may hold commas, line breaks and "" quotes.
        private static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    // Inside quotes a doubled quote stands for one literal quote.
                    if (ch == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (ch == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(ch);
                    }
                }
                else if (ch == '"')
                {
                    // A quote outside quotes opens a quoted run even in mid-field, so a"b"c reads
                    // as abc.
                    quoted = true;
                }
                else if (ch == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else if (ch == '\n' || ch == '\r')
                {
                    // CRLF counts as one break, and a lone CR or LF also ends a row. A blank line
                    // gives a row with one empty field, which ReadTable skips.
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                    row.Add(field.ToString());
                    field.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else
                {
                    field.Append(ch);
                }
            }
            // A last line without a trailing newline is still kept, and a trailing newline adds no
            // empty row.
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
