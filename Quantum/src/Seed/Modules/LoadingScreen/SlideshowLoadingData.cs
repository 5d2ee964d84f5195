/*
 * Serialized slideshow step that pairs a sprite with how many seconds it stays on screen before
 * the next step is shown.
 */
using System;
using Newtonsoft.Json;
using Quantum.Core.Data.Persistent;
using UnityEngine;

namespace Quantum.Seed.Modules.LoadingScreen
{
    [Serializable]
    public class SlideshowLoadingData : SerializableObjectPersistent
    {
        [SerializeField] private Sprite loadingImage;
        [SerializeField] private float durationInSeconds;

        public Sprite getImage()
        {
            return this.loadingImage;
        }

        public float getDurationInSeconds()
        {
            return this.durationInSeconds;
        }
    }
}
