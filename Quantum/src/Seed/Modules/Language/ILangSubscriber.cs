/*
 * Callback for objects that refresh their translated texts when asked.
 */
namespace Quantum.Seed.Modules.Language {
    public interface ILangSubscriber {
        void refreshTranslatedTexts();
    }
}
