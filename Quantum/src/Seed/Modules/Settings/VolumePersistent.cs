/*
 * Defines the project asset that holds default volumes for master, BGM, SFX and ambient sound,
 * each 0.8 and editable in the inspector. VolumeUtil loads the asset named VolumeData from
 * Resources and falls back to these values when no player setting is stored.
 */
using Quantum.Core.Data.Persistent;
using UnityEngine;

namespace Quantum.Seed.Modules.Settings {
    [CreateAssetMenu(fileName = "VolumeData", menuName = "Quantum/Seed/Settings/VolumeData", order = 0)]
    public class VolumePersistent : ScriptableObjectPersistent {

        [SerializeField] float defaultVolumeMaster  = .80f;
        [SerializeField] float defaultVolumeBGM     = .80f;
        [SerializeField] float defaultVolumeSfx     = .80f;
        [SerializeField] float defaultVolumeAmbient = .80f;

        public float getDefaultVolumeMaster()  => defaultVolumeMaster;
        public float getDefaultVolumeBGM()     => defaultVolumeBGM;
        public float getDefaultVolumeSfx()     => defaultVolumeSfx;
        public float getDefaultVolumeAmbient() => defaultVolumeAmbient;
    }
}
