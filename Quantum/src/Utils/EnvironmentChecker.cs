using UnityEngine;

namespace Quantum.Utils
{
    /// <summary>
    /// Tells which kind of build is running: the editor counts as local.
    /// </summary>
    public static class EnvironmentChecker
    {
        public const string Local = "local";
        public const string Development = "development";
        public const string Production = "production";

        public static bool isLocal()
        {
            return Application.isEditor;
        }

        /// <summary>
        /// "local" in the editor, "development" in a development build, else "production".
        /// </summary>
        public static string getEnvironment()
        {
            if (isLocal())
                return Local;

            return Debug.isDebugBuild ? Development : Production;
        }
    }
}
