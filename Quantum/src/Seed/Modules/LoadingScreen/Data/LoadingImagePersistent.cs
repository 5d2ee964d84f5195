/*
 * Serialized row type for the image database: each entry pairs a scene_name with the Sprite shown
 * for that scene.
 */
using System;
using Newtonsoft.Json;
using Quantum.Core.Data.Persistent;
using UnityEngine;

namespace Quantum.Seed.Modules.LoadingScreen.Data
{
    [Serializable]
    public class LoadingImagePersistent : SerializableObjectPersistent
    {
        [SerializeField] private string scene_name;
        [SerializeField] private Sprite image;
    }
}
