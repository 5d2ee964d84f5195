/*
 * Serves loading-screen hint texts read from a LoadingText.tsv file in streaming assets, where
 * each row has a text column and per-scene columns flagged true. A scene's texts are gathered on
 * first request, cached by scene name, and a random one is returned. The last pick made for a
 * scene is kept so the same text can be shown again through getLatestText.
 */
using System.Collections.Generic;
using Quantum.Core.Data.Persistent;
using UnityEngine;

namespace Quantum.Seed.Modules.LoadingScreen.Data
{
    [CreateAssetMenu(fileName = "LoadingTextDatabase", menuName = "Quantum/Seed/LoadingTextDatabase", order = 0)]
    public class LoadingTextDatabase : PersistentDatabase<ScriptableObjectPersistent>
    {
        /// <summary>
        /// Maps a scene name to that scene's texts; an empty list is stored but not used as a cache
        /// hit, so a scene with no texts is rescanned on each call.
        /// </summary>
        private readonly Dictionary<string, List<string>> computedSceneTexts = new();
        private string latestText = null;

        protected override void setup()
        {
            base.setup();
            // Sets the TSV source that getTsvData reads rows from.
            setTsvFilePath(Application.streamingAssetsPath + "/LoadingText.tsv");
        }

        public string getRandomText(string _sceneName = null)
        {
            if (string.IsNullOrWhiteSpace(_sceneName))
            {
                return getRandomTextWithoutSceneName();
            }

            _sceneName = System.IO.Path.GetFileNameWithoutExtension(_sceneName);

            if (computedSceneTexts.TryGetValue(_sceneName, out var computedTexts) && computedTexts.Count > 0)
            {
                return getRandomTextFromComputed(computedTexts);
            }

            return getRandomTextFromPersistent(_sceneName);
        }

        /// <summary>
        /// Picks from every row regardless of scene and leaves latestText unchanged; returns null
        /// when the file has no rows.
        /// </summary>
        private string getRandomTextWithoutSceneName()
        {
            var persistents = getTsvData();

            if (persistents.Count == 0)
            {
                return null;
            }

            var randomIndex = Random.Range(0, persistents.Count);
            return persistents[randomIndex].getAttribute<string>("text");
        }

        public string getLatestText()
        {
            return this.latestText;
        }
        
        private string getRandomTextFromComputed(List<string> _computedTexts)
        {
            if (_computedTexts.Count == 0)
            {
                return null;
            }

            var randomIndex = Random.Range(0, _computedTexts.Count);
            this.latestText = _computedTexts[randomIndex];
            
            return latestText;
        }

        private string getRandomTextFromPersistent(string _sceneName)
        {
            var textList = new List<string>();
            var trueJToken = Newtonsoft.Json.Linq.JToken.FromObject(true);

            foreach (var persistent in getTsvData())
            {
                foreach (var attribute in persistent.getAttributes())
                {
                    // A row counts for the scene only when its attribute named after the scene
                    // holds the JSON value true, for example a Forest column set to true.
                    if (attribute.Key != _sceneName || !attribute.Value.Equals(trueJToken))
                    {
                        continue;
                    }

                    var text = persistent.getAttribute<string>("text");
                        
                    textList.Add(text);
                }
            }

            this.computedSceneTexts[_sceneName] = textList;

            return getRandomTextFromComputed(textList);
        }
    }
}
