/*
 * Attribute keys for a loading image record: id, scene name and image.
 */
namespace Quantum.Seed.Modules.LoadingScreen.Data {
    public static class LoadingImageAttributes {
        public const string ID = "id";
        public const string SCENE_NAME = "scene_name";
        public const string IMAGE = "image";
    }
}
