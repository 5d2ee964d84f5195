/*
 * Provides a singleton translation table loaded from files in the streaming assets Languages
 * folder, plus string and Transform extensions that route to it. Loading reads a ';'-separated
 * language list, then loads one TSV file per listed language into a key-to-text table. It counts
 * the completion callbacks until every file has finished, then notifies subscribers and invokes
 * the completion action. translate looks a key up in the active language's table and falls back to
 * the key itself. Both paths expand brace tokens such as {ENTER} and {BOLD} into newlines and rich
 * text tags. Subscribers refresh their texts when loading completes or when a language is set with
 * a forced reload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using Quantum.Core.Common;
using Quantum.Core.Data.Transient;
using Quantum.Core.Loaders;
using TMPro;

namespace Quantum.Seed.Modules.Language
{
    internal static class LangConstant
    {
        public const string DEFAULT_LANGUAGE = "English";
        /// <summary>
        /// Both paths are built from Unity's streaming assets path, and the list file sits inside
        /// the Languages folder.
        /// </summary>
        public static readonly string LANGUAGE_FOLDER_PATH = Application.streamingAssetsPath + "/" + "Languages";
        public static readonly string LANGUAGE_LIST_FILE_PATH = LangConstant.LANGUAGE_FOLDER_PATH + "/" + "Language.txt";
    }

    public static class LangExtension
    { 
        /// <summary>
        /// Translates with the singleton's active language; for example, "Start".translate()
        /// returns the active table's text for that key.
        /// </summary>
        public static string translate(this String _text)
        {
            return Lang.getInstance().translate(_text);
        }

        public static void translateChild(this Transform _transform, String _key)
        {
            Lang.getInstance().translateChild(_transform, _key);
        }
    }

    public class Lang : Singleton<Lang>
    {
        /// <summary>
        /// Language names; the contents of the list file replace these during loading.
        /// </summary>
        private List<String> languages = null;

        /// <summary>
        /// Maps a language name to its table of key to translated text; it stays null until the
        /// first file finishes loading.
        /// </summary>
        private Dictionary<String, Dictionary<String, String>> __sentences = null;
        private List<ILangSubscriber> __subscribers = null;

        /// <summary>
        /// Set once loading starts, so any later load call returns at once.
        /// </summary>
        private bool loaded = false;
        private String __pkActiveLanguage = null;
        /// <summary>
        /// Counts finished language files, whether they loaded or failed, against the number of
        /// listed languages.
        /// </summary>
        private int __counterLoadLanguage = 0;

        public void setLanguages(List<String> _languages)
        {
            this.languages = _languages;
        }

        public List<String> getLanguages()
        {
            return languages;
        }

        public String translate(String _original)
        {
            if (string.IsNullOrEmpty(_original))
            {
                return "";
            }

            #region get translation

            // If any piece is missing (no active language, no tables, no table for that language,
            // or no such key), the key itself is returned after token expansion.
            if (this.__pkActiveLanguage == null)
            {
                return sanitize(_original);
            }
            else
            {
                if (this.__sentences == null || this.__sentences.ContainsKey(this.__pkActiveLanguage) == false)
                {
                    return sanitize(_original);
                }
                else
                {
                    if (this.__sentences[this.__pkActiveLanguage].ContainsKey(_original) == false)
                    {
                        return sanitize(_original);
                    }
                    else
                    {
                        // A value of exactly {EMPTY} gives an empty result, while an empty value
                        // falls back to the key, so a file can blank a text only with the token.
                        if (this.__sentences[this.__pkActiveLanguage][_original].Equals("{EMPTY}"))
                        {
                            return "";
                        }
                        else if (this.__sentences[this.__pkActiveLanguage][_original] == "")
                        {
                            return sanitize(_original);
                        }
                        else
                        {
                            return sanitize(this.__sentences[this.__pkActiveLanguage][_original]);
                        }
                    }
                }
            }

            #endregion
        }

        public void translateChild(Transform _transform, String _originalText, Dictionary<String, String> _replaces = null)
        {
            // Uses the first TMP_Text found on the transform or its children; if there is none,
            // nothing is translated.
            var __textContainer = _transform.GetComponentInChildren<TMP_Text>();

            if (__textContainer == null)
            {
                return;
            }

            String text = this.translate(_originalText);

            if (_replaces != null)
            {
                // Replacements run on the translated, token-expanded text; for example, mapping
                // "{count}" to "3" works only if the translation still contains "{count}"
                // literally.
                foreach (var replace in _replaces)
                {
                    text = text.Replace(replace.Key, replace.Value);
                }
            }

            __textContainer.SetText(text);
        }

        public void subscribe(ILangSubscriber _subscriber)
        {
            if (__subscribers == null)
            {
                __subscribers = new List<ILangSubscriber>();
            }

            // Each subscriber is kept at most once.
            if (!__subscribers.Contains(_subscriber))
            {
                __subscribers.Add(_subscriber);
            }
        }

        public bool unsubscribe(ILangSubscriber _subscriber)
        {
            if (__subscribers == null)
            {
                return false;
            }

            return __subscribers.Remove(_subscriber);
        }

        private void publishChange()
        {
            if (__subscribers == null)
            {
                return;
            }

            // Null entries are dropped first; a subscriber that throws is logged, and the others
            // still refresh.
            __subscribers.RemoveAll(t => (t == null));

            foreach (var subscriber in __subscribers)
            {
                try
                {
                    subscriber.refreshTranslatedTexts();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }

        public int getIndexLanguage(String _pkLanguage)
        {
            // An unlisted language yields 0, the first entry, rather than -1.
            int index = this.languages.IndexOf(_pkLanguage);

            if (index == -1)
            {
                return 0;
            }

            return index;
        }

        /// <summary>
        /// The row list is filled by the loader and read only in the completion callback. A file
        /// that fails to load still completes, without a table, so the overall completion count is
        /// reached and its keys fall back to themselves.
        /// </summary>
        public void loadSingleLanguage(String _pkLanguage, String _fileLangURL, Action _onComplete)
        {
            // This table becomes the language's entry when the file loads, replacing any earlier
            // table for that language.
            var __languageContentDict = new Dictionary<String, String>();
            List<ArrayList> __translatedStrings = new List<ArrayList>();
            var tsvLoader = new TsvLoader();

            tsvLoader.toArrayList(
                _fileLangURL,
                ref __translatedStrings,
                () =>
                {
                    this.onCompleteLoadFile(_pkLanguage, __languageContentDict, __translatedStrings, _onComplete);
                },
                () =>
                {
                    this.onErrorLoadFile(_onComplete);
                },
                false,
                true
            );
        }

        private void onErrorLoadFile(Action _onComplete)
        {
            _onComplete.Invoke();
        }

        private void onCompleteLoadFile(String _pkLanguage, Dictionary<String, String> _languageContentDict, List<ArrayList> _translatedStrings, Action _onComplete)
        {
            if (this.__sentences == null)
            {
                this.__sentences = new Dictionary<String, Dictionary<String, String>>();
            }

            // A reload replaces the language's whole table, so keys missing from the new file no
            // longer translate.
            this.__sentences[_pkLanguage] = _languageContentDict;
            this.onCompleteLoadFileOfLang(_translatedStrings, _pkLanguage, _onComplete);
        }

        private void onCompleteLoadFileOfLang(List<ArrayList> _translatedStrings, String _pkLanguage, Action _onComplete)
        {
            foreach (ArrayList row in _translatedStrings)
            {
                // Rows with fewer than two columns are skipped; only the first two columns are
                // used, as key and then text.
                if (row.Count >= 2)
                {
                    ArrayList column = row;

                    if (column.Count >= 2)
                    {
                        string key = column[0].ToString();
                        string value = column[1].ToString();

                        // Trailing newlines are stripped first, then trailing carriage returns.
                        // For example, "Hello\r\n" becomes "Hello\r" and then "Hello", while a
                        // text ending in "\n\r" keeps its "\n".
                        while (value.Length > 0 && value.IndexOf('\n', value.Length - 1) != -1)
                        {
                            value = value.Substring(0, value.Length - 1);
                        }

                        while (value.Length > 0 && value.IndexOf('\r', value.Length - 1) != -1)
                        {
                            value = value.Substring(0, value.Length - 1);
                        }

                        // When a key repeats, the value from its last row is kept.
                        if (

                            this.__sentences[_pkLanguage].ContainsKey(key) == false
                        )
                        {
                            this.__sentences[_pkLanguage].Add(key, value);
                        }
                        else
                        {
                            this.__sentences[_pkLanguage][key] = value;
                        }
                    }
                }
            }

            // Completion is invoked whether or not any row was usable.
            _onComplete.Invoke();
        }

        public void setActiveLanguage(String _pkLanguage, bool _forceReload = false)
        {
            // The name is not checked against the loaded languages, and an unknown name makes
            // translate return the keys. Subscribers refresh only when _forceReload is true.
            this.__pkActiveLanguage = _pkLanguage;

            if (_forceReload)
            {
                this.publishChange();
            }
        }

        public String getActiveLanguage()
        {
            return this.__pkActiveLanguage;
        }

        private String sanitize(String _original)
        {
            if (string.IsNullOrEmpty(_original))
            {
                return "";
            }

            // The tokens are replaced in a fixed order, from ENTER first to ENDITALIC last; for
            // example, "{BOLD}Hi{ENDBOLD}{ENTER}" becomes "<b>Hi</b>\n".
            while (_original.IndexOf("{ENTER}", StringComparison.Ordinal) != -1)
            {
                _original = _original.Replace("{ENTER}", "\n");
            }

            while (_original.IndexOf("{EMPTY}", StringComparison.Ordinal) != -1)
            {
                // {EMPTY} inside a longer text is simply removed; only a whole value of {EMPTY}
                // blanks the text in translate.
                _original = _original.Replace("{EMPTY}", "");
            }

            while (_original.IndexOf("{TAB}", StringComparison.Ordinal) != -1)
            {
                _original = _original.Replace("{TAB}", "\t");
            }

            while (_original.IndexOf("{BOLD}", StringComparison.Ordinal) != -1)
            {
                _original = _original.Replace("{BOLD}", "<b>");
            }

            while (_original.IndexOf("{ENDBOLD}", StringComparison.Ordinal) != -1)
            {
                _original = _original.Replace("{ENDBOLD}", "</b>");
            }
            while (_original.IndexOf("{ITALIC}", StringComparison.Ordinal) != -1)
            {
                _original = _original.Replace("{ITALIC}", "<i>");
            }

            while (_original.IndexOf("{ENDITALIC}", StringComparison.Ordinal) != -1)
            {
                _original = _original.Replace("{ENDITALIC}", "</i>");
            }

            return _original;
        }

        public void load(List<String> _languages, Action _onComplete = null, bool _forceReload = false)
        {
            // Only the first call does any work; the flag is set as soon as loading starts, not
            // when it completes.
            if (this.loaded)
            {
                return;
            }

            // The given list is used until the list file is read, which replaces it.
            this.setLanguages(_languages);
            this.loadLanguage(
                LangConstant.LANGUAGE_LIST_FILE_PATH,
                () =>
                {
                    // Once loading completes, the default language becomes active, overriding the
                    // one chosen from the list, and subscribers are notified again.
                    this.setActiveLanguage(LangConstant.DEFAULT_LANGUAGE, true);

                    if (_onComplete != null)
                    {
                        _onComplete();
                    }
                },
                _forceReload
            );

            this.loaded = true;
        }

        public void loadLanguage(Action _onComplete = null, bool _forceReload = false)
        {
            Debug.Log("LoadLanguage");

            this.loadLanguage(
                LangConstant.LANGUAGE_LIST_FILE_PATH,
                _onComplete,
                _forceReload
            );
        }

        public void loadLanguage(String _address, Action _onComplete = null, bool _forceReload = false)
        {
            // Without a forced reload, existing tables mean the completion runs at once and no
            // file is read.
            if (_forceReload == false)
            {
                if (this.__sentences != null)
                {
                    if (_onComplete != null)
                    {
                        _onComplete();
                    }

                    return;
                }
            }

            // Resetting the counter lets a reload reach the completion count again.
            this.__counterLoadLanguage = 0;

            this.loadLanguageFromLocal(_address, _onComplete);
        }

        private void loadLanguageFromLocal(String _address, Action _onComplete)
        {
            var url = _address;
            var resultString = "";
            // Path.Combine returns the second path unchanged when that path is rooted, so a rooted
            // address is read as given.
            var filePath = Path.Combine(Directory.GetCurrentDirectory(), url);

            if (File.Exists(filePath))
            {                
                FileStream file;
                StreamReader reader;
                file = new FileStream(filePath, FileMode.Open, System.IO.FileAccess.Read);
                reader = new StreamReader(file);
                resultString = reader.ReadToEnd();
                reader.Close();
                file.Close();
            }
            else
            {
                // If the list file is missing, a warning is logged and the completion action is
                // never invoked.
                Debug.LogWarning("Load Language Gagal, " + url + " tidak ditemukan!");
                return;
            }

            this.processListLoadLanguage(resultString, _onComplete);
        }

        /// <summary>
        /// Reads the list with UnityWebRequest as a coroutine; only success goes on to processing,
        /// and errors log a warning without invoking completion.
        /// </summary>
        private IEnumerator loadLanguageFromUrl(String _address, Action _onComplete = null)
        {
            using (var www = UnityWebRequest.Get(_address))
            {
                yield return www.SendWebRequest();

                switch (www.result)
                {
                    case UnityWebRequest.Result.Success:
                        this.processListLoadLanguage(www.downloadHandler.text, _onComplete);

                        break;
                    case UnityWebRequest.Result.ConnectionError:
                    case UnityWebRequest.Result.DataProcessingError:
                    case UnityWebRequest.Result.ProtocolError:

                        Debug.LogWarning("Load Language Gagal. Error: " + www.error);

                        break;
                    default:

                        break;
                }
            }
        }

        /// <summary>
        /// The list is split on ';' and each name trimmed, so spaces and a trailing newline are
        /// dropped; a trailing ';' adds an empty name. This replaces any list passed to
        /// setLanguages.
        /// </summary>
        private void processListLoadLanguage(String _listLanguage, Action _onComplete = null)
        {
            String[] listLanguage = _listLanguage.Split(';', StringSplitOptions.TrimEntries);

            this.languages = new List<String>();

            foreach (String language in listLanguage)
            {
                this.languages.Add(language);
            }

            // The active language is kept if it appears in the list; otherwise the first listed
            // name becomes active without notifying subscribers. Split returns at least one entry,
            // so index 0 exists even for an empty list.
            bool activeLanguageMatch = false;
            foreach (String language in listLanguage)
            {
                if (this.getActiveLanguage() == language)
                {
                    activeLanguageMatch = true;
                    break;
                }
            }

            if (activeLanguageMatch == false)
            {
                this.setActiveLanguage(listLanguage[0]);
            }

            foreach (String language in listLanguage)
            {
                String pkLanguage = language;
                // Each name maps to a file named after it in the language folder; for example,
                // "French" maps to French.tsv.
                String fileLangUrl = LangConstant.LANGUAGE_FOLDER_PATH + "/" + pkLanguage + ".tsv";

                this.loadSingleLanguage(
                    pkLanguage,
                    fileLangUrl,
                    () =>
                    {
                        this.onCompleteLoadALanguage(_onComplete);
                    }
                );
            }
        }

        /// <summary>
        /// Completion fires only when every listed file has loaded or failed; for example, with 3
        /// languages it fires on the third callback.
        /// </summary>
        private void onCompleteLoadALanguage(Action _onComplete = null)
        {
            this.__counterLoadLanguage++;

            // languages.Count here is the number of names taken from the list file, empty names
            // included.
            if (this.__counterLoadLanguage == this.languages.Count)
            {
                this.publishChange();

                if (_onComplete != null)
                {
                    _onComplete();
                }
            }
        }
    }
}
