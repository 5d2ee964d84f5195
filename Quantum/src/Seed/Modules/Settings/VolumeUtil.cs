/*
 * Turns stored volume settings into effective levels. The master level comes from PlayerPrefs or
 * the asset default, and every other key is scaled by it. The VolumeData asset is loaded from
 * Resources and cached statically on first use.
 */
using Quantum.Core.Data.Extensions;
using UnityEngine;

namespace Quantum.Seed.Modules.Settings {

    public class VolumesKey {
        public const string MasterVolume  = "MasterVolume";
        public const string BGMVolume     = "BGMVolume";
        public const string SFXVolume     = "SFXVolume";
        public const string AmbientVolume = "AmbientVolume";
    }

    public static class VolumeUtil {

        static VolumePersistent volumePersistent;

        public static float getVolume(string _key){
            ensurePersistentExists();
            if (_key == VolumesKey.MasterVolume) {
                return getMasterVolume();
            }

            // Unknown keys default to 1 before scaling. For example, with nothing stored, BGM
            // gives 0.8 × 0.8 = 0.64, while a stored BGM of 0.5 with a stored master of 0.5 gives
            // 0.25.
            float defaultValue = _key switch {
                VolumesKey.BGMVolume     => volumePersistent.getDefaultVolumeBGM(),
                VolumesKey.SFXVolume     => volumePersistent.getDefaultVolumeSfx(),
                VolumesKey.AmbientVolume => volumePersistent.getDefaultVolumeAmbient(),
                _                        => 1f
            };
            return getMasterVolume() * PlayerPrefs.GetFloat(_key, defaultValue);
        }

        static float getMasterVolume() {
            ensurePersistentExists();

            return PlayerPrefs.GetFloat(VolumesKey.MasterVolume, volumePersistent.getDefaultVolumeMaster());
        }

        /// <summary>
        /// Loads the asset and calls its load() only while the static field is null, so later calls
        /// reuse the cached asset.
        /// </summary>
        static void ensurePersistentExists() {
            if(volumePersistent == null){
                volumePersistent = (VolumePersistent)Resources.Load("VolumeData");
                volumePersistent.load();
            }
        }
    }

}
