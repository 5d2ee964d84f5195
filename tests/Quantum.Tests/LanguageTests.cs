/*
 * Exercises the Lang singleton reached through the Seed facade: loading language tables, switching
 * the active language, refreshing subscribed views and expanding formatting tokens. The
 * constructor destroys any previous instance, so each test starts from a fresh table.
 */
using System.Collections.Generic;
using System.IO;
using Quantum.Seed.Modules.Language;
using TMPro;
using UnityEngine;
using Xunit;
using SeedFacade = Quantum.Seed.Facades.Seed;

namespace Quantum.Tests
{
    /// <summary>A label that redraws itself in the active language, as the framework's views do.</summary>
    public class LanguageSkipLabel : MonoBehaviour, ILangSubscriber
    {
        /// <summary>
        /// Counts refreshes so tests can check how often the table notified this label.
        /// </summary>
        public int refreshes;
        public void refreshTranslatedTexts()
        {
            refreshes++;
            transform.translateChild("Skip");
        }
    }

    public class LanguageTests : Engine
    {
        public LanguageTests()
        {
            // The language table is a plain static singleton: start each test from a fresh one.
            _ = Lang.getInstance();
            Lang.destroy();
        }

        [Fact]
        public void LoadsShippedLanguagesAndRefreshesSubscribers()
        {
            LanguageSkipLabel label = new GameObject("Skip").AddComponent<LanguageSkipLabel>();
            TMP_Text text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
            text.transform.SetParent(label.transform);
            Lang lang = SeedFacade.Lang;
            // The second subscribe adds no second entry: switching to Indonesian with refresh
            // raises the count by one only.
            lang.subscribe(label);
            lang.subscribe(label);

            bool done = false;
            lang.load(new List<string> { "English" }, () => done = true);
            Assert.True(done);
            Assert.Equal(new[] { "English", "Indonesian" }, lang.getLanguages());
            Assert.Equal("English", lang.getActiveLanguage());
            // After load the child text reads Skip and the label has been refreshed twice.
            Assert.Equal(("Skip", 2), (text.text, label.refreshes));

            lang.setActiveLanguage("Indonesian", true);
            Assert.Equal("Lewati", text.text);
            Assert.Equal("Memuat", "Loading".translate());
            // Without the refresh flag nothing redraws, so the label keeps Lewati and the count
            // stays at 3.
            lang.setActiveLanguage("English");
            Assert.Equal(("Lewati", 3), (text.text, label.refreshes));
            Assert.True(lang.unsubscribe(label));
        }

        [Fact]
        public void TranslateExpandsTokensAndFallsBackToTheKey()
        {
            Lang lang = SeedFacade.Lang;
            lang.setActiveLanguage("Test");
            // Test has no entries yet, so the key falls back to itself, with its tokens still
            // expanded.
            Assert.Equal("Hold\n<b>Esc</b>", "Hold{ENTER}{BOLD}Esc{ENDBOLD}".translate());

            string file = Path.Combine(Path.GetTempPath(), $"lang-{System.Guid.NewGuid():N}.tsv");
            // Tab-separated rows under a header row that names the language. Hidden holds only
            // {EMPTY}, and Blank has an empty cell.
            File.WriteAllText(file, "key\tTest\r\nTip\t{ITALIC}Run{ENDITALIC}{TAB}{EMPTY}now\r\nHidden\t{EMPTY}\r\nBlank\t\r\n");
            bool done = false;
            lang.loadSingleLanguage("Test", file, () => done = true);
            File.Delete(file);
            lang.setActiveLanguage("Test");

            Assert.True(done);
            Assert.Equal("<i>Run</i>\tnow", "Tip".translate());
            Assert.Equal("", "Hidden".translate());
            // An empty cell falls back to the key, while {EMPTY} yields a real empty string.
            Assert.Equal("Blank", "Blank".translate());
            Assert.Equal("A B", "A{EMPTY} B".translate());
            Assert.Equal("", ((string)null).translate());
        }

        [Fact]
        public void ListedNamesAreTrimmedAndAFileThatFailsStillCompletesTheLoad()
        {
            Lang lang = SeedFacade.Lang;
            string list = Path.Combine(Path.GetTempPath(), $"langs-{System.Guid.NewGuid():N}.txt");
            File.WriteAllText(list, "English; Indonesian ;Klingon\n");
            bool done = false;
            // The load still calls back although Klingon has no readable table, and the listed
            // names come back trimmed of spaces.
            lang.loadLanguage(list, () => done = true, true);
            File.Delete(list);

            Assert.True(done);
            Assert.Equal(new[] { "English", "Indonesian", "Klingon" }, lang.getLanguages());
            lang.setActiveLanguage("Indonesian");
            Assert.Equal("Memuat", "Loading".translate());
            lang.setActiveLanguage("Klingon");
            Assert.Equal("Loading", "Loading".translate());
        }
    }
}
