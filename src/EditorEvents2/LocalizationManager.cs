/*
 * Loads a tab-separated localization table and serves translations for a selected locale.
 * ReloadLocales parses it: the header's columns after the first name the locales, and every later
 * row is a key followed by one text per locale. Each locale becomes its own dictionary keyed by
 * the lowercased key. LoadLocale parses lazily on its first call and then switches the current
 * locale through SetLocale, which fires LocaleLoadedEvent. Lookups fall back to the key itself
 * when no translation is found.
 */
using System;
using System.Collections.Generic;
using System.Text;
using App;
using ni.utils.str;
using Tweening;
using UnityEngine;
using Logger = Tweening.Logger;

namespace EditorEvents2 {
    public class LocalizationManager : ISceneObjectProvider {
        private ResourceCache myLocaleId;

        private bool myInitialized;
        /// <summary>
        /// Null until SetLocale succeeds, so HasKey and LocalizeKey need a locale to be loaded
        /// first.
        /// </summary>
        private Dictionary<Str, string> myCurrentLoc;
        private readonly Dictionary<Str, ResourceCache> myLocalesMap = new Dictionary<Str, ResourceCache>();
        private readonly Dictionary<ResourceCache, Dictionary<Str, string>> myLocales = new Dictionary<ResourceCache, Dictionary<Str, string>>();

        public LocalizationManager() {
            GameContext.getLogger(LogLevel.core)?.log("blue", "LocaleTSV is up");
        }

        public bool IsInitialized() => myInitialized;

        public void LoadLocale(Str u) {
            if (myInitialized == false) {
                ReloadLocales();
                myInitialized = true;
            }

            // Indexing the map throws KeyNotFoundException for a locale name missing from the
            // header row.
            SetLocale(myLocalesMap[u]);
        }

        public ResourceCache GetLocaleId() => myLocaleId;

        public bool HasKey(Str u) => myCurrentLoc.ContainsKey(u);

        /// <summary>
        /// Strings that are not valid localization keys are returned unchanged. So is any string
        /// for which Str.get returns null.
        /// </summary>
        public string Localize(string u) {
            if (!ni.utils.str.StringUtils.isValidLocalizationKey(u)) {
                return u;
            }

            Str str = Str.get(u.ToLower());
            if (str != null) {
                return LocalizeKey(str);
            }

            return u;
        }

        public string LocalizeKey(Str u) {
            if (!u.isValidLocalizationKey()) {
                return u.String;
            }

            string str;
            // The lookup uses the lowercased key, matching how ReloadLocales stores keys. A
            // missing key returns the key text, but a key stored with an empty value returns the
            // empty string.
            myCurrentLoc.TryGetValue(u.toLower(), out str);
            if (str == null) {
                return u.String;
            }

            return str;
        }

        /// <summary>
        /// A file on disk at the Assets path takes precedence. Otherwise the table is loaded from
        /// the Resources text asset.
        /// </summary>
        static string ReadLocalizationText() {
            string tsvText;
            TextFile l = new TextFile("Assets/DontCommit/Resources/Common/Config/Localization.txt");
            if (l.FileExists()) {
                tsvText = l.ReadAllWithEncoding(Encoding.UTF8);
            } else {
                // ReSharper disable once Unity.NoNullPropagation
                tsvText = ((TextAsset) Resources.Load("Common/Config/Localization")).text;
            }

            return tsvText;
        }

        protected void ReloadLocales() {
            myLocales.Clear();
            myLocalesMap.Clear();
            // Rows are split only on "\r\n", so a file with bare "\n" line endings parses as a
            // single header row.
            string[] lines = ReadLocalizationText().Split(new string[] {"\r\n"}, StringSplitOptions.None);
            string[] firstSplit = lines[0].Split('\t');
            List<Dictionary<Str, string>> locale_details_for_fill = new List<Dictionary<Str, string>>();
            List<int> locale_columns = new List<int>();
            // Column 0 is the key column. Empty or repeated locale names are skipped, and
            // locale_columns records the real column index of each kept locale.
            for (int i = 1; i < firstSplit.Length; i++) {
                Str text = Str.create(firstSplit[i]);
                ResourceCache locale = new ResourceCache(text);
                if (!string.IsNullOrEmpty(text.String) && !myLocalesMap.ContainsKey(text)) {
                    Dictionary<Str, string> localeDetails = new Dictionary<Str, string>();
                    myLocales.Add(locale, localeDetails);
                    locale_details_for_fill.Add(localeDetails);
                    locale_columns.Add(i);
                    myLocalesMap.Add(text, locale);
                }
            }

            // Example: with a header "Id\ten\tru", a row "hello\tHi" gives en "Hi". The ru column
            // (2) is missing from that row, so ru gets an empty string and an error is logged.
            for (int i = 1; i < lines.Length; i++) {
                string[] split = lines[i].Split('\t');
                for (int j = 0; j < locale_details_for_fill.Count; j++) {
                    Str localeId = Str.create(split[0].Trim());
                    // For a repeated key, the first row's value is kept and the duplicate is
                    // logged.
                    if (locale_details_for_fill[j].ContainsKey(localeId.toLower())) {
                        Logger m = GameContext.getLogger(LogLevel.core);
                        m?.log("red", "Дубликат ключа локализации: " + localeId);
                    } else {
                        if (split.Length <= locale_columns[j])
                        {
                            Debug.LogError("missing locale entry: " + localeId);
                            locale_details_for_fill[j].Add(localeId.toLower(), string.Empty);
                        } else
                            locale_details_for_fill[j].Add(localeId.toLower(), split[locale_columns[j]]);
                    }
                }
            }
        }

        protected void SetLocale(ResourceCache localeId) {
            // An unknown locale is ignored silently: the current locale stays as it was and no
            // event fires.
            if (myLocales.ContainsKey(localeId)) {
                myLocaleId = localeId;
                myCurrentLoc = myLocales[localeId];
                Logger m = GameContext.getLogger(LogLevel.core);
                m?.log("blue", "LocaleChangedEvent (" + localeId + ") fire");
                LocaleLoadedEvent.Fire();
            }
        }

        /// <summary>
        /// Writes the current locale as a two-column table to Assets/exportLocale.txt. The header
        /// names the value column "ru", and keys are written in their lowercased stored form.
        /// </summary>
        public void ExportLocale() {
            Dictionary<Str, string> dictionary = myLocales[myLocaleId];
            TextFile fl = new TextFile("Assets/exportLocale.txt");
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("LocalizationId").Append("\t").Append("ru").Append("\n");
            foreach (KeyValuePair<Str, string> keyValuePair in dictionary) {
                stringBuilder.Append(keyValuePair.Key);
                stringBuilder.Append("\t");
                stringBuilder.Append(keyValuePair.Value);
                stringBuilder.Append("\n");
            }
            fl.WriteAll(stringBuilder.ToString());
        }
    }
}
