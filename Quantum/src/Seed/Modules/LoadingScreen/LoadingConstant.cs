/*
 * Holds the full path of the loading-text TSV inside the streaming assets folder.
 */
using UnityEngine;

namespace Quantum.Seed.Modules.LoadingScreen
{
    public class LoadingConstant
    {
        public static readonly string LOADING_TEXT_TSV_PATH = Application.streamingAssetsPath + "/LoadingText.tsv";
    }
}
