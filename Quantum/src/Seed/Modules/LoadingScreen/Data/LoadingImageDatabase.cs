/*
 * Picks the background sprite for a loading screen from database entries whose scene_name matches
 * a scene's file name. With no scene given it returns a random entry, and it falls back to
 * defaultImage when the data is missing or no entry matches.
 */
using System.Collections.Generic;
using Quantum.Core.Data.Persistent;
using UnityEngine;
using UnityEngine.Serialization;

namespace Quantum.Seed.Modules.LoadingScreen.Data
{
    [CreateAssetMenu(fileName = "LoadingImageDatabase", menuName = "Quantum/Seed/LoadingImageDatabase", order = 0)]
    public class LoadingImageDatabase : PersistentDatabase<LoadingImagePersistent>
    {
        /// <summary>
        /// Returned when the database has no data or no entry names the requested scene.
        /// </summary>
        [FormerlySerializedAs("_defaultImage")] [SerializeField] private Sprite defaultImage;

        public Sprite getImage(string _sceneName = null)
        {
            var images = getScriptableObjectData();

            if (images == null)
            {
                return defaultImage;
            }

            if (string.IsNullOrWhiteSpace(_sceneName))
            {
                return this.getRandomImage(images);
            }

            // Matching uses the bare file name, so "Assets/Scenes/Forest.unity" is compared as
            // "Forest"; the first entry with that scene_name wins.
            _sceneName = System.IO.Path.GetFileNameWithoutExtension(_sceneName);

            Debug.Log("SceneName" + _sceneName);
            
            foreach (var image in images)
            {
                Debug.Log("SceneName_persistent" + image.getAttribute<string>("scene_name"));
                
                if (image.getAttribute<string>("scene_name") == _sceneName)
                {
                    return image.getAttribute<Sprite>("image");
                }
            }
            
            return defaultImage;
        }

        private Sprite getRandomImage(List<ISerializableObjectPersistent> _persistents)
        {
            var randomIndex = Random.Range(0, _persistents.Count);
            return _persistents[randomIndex].getAttribute<Sprite>("image");
        }
    }
}
