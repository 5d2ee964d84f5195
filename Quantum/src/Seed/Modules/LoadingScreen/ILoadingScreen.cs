/*
 * Loading screen with a float progress value, show with an optional scene name, and hide.
 */
namespace Quantum.Seed.Modules.LoadingScreen {
    public interface ILoadingScreen {
        void setLoadingValue(float _value);
        void show(string _sceneName = null);
        void hide();
    }
}
