/*
 * Plays sounds through one AudioSource per string key, each added as a component to the manager's
 * own GameObject when the key is first used. Clips loaded from Resources are cached by path, in
 * audioClips for single clips and in sfxCollections for random-pick sets, so repeated plays do not
 * reload them. The volume, playOnAwake and loop arguments shape a source only when it is created,
 * except that play and playWithFade set loop on every call.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Quantum.Core.Common;
using UnityEngine;

namespace Quantum.Seed.Modules.Sound {
    public class SoundManager : DDOLSingleton<SoundManager> {
        Dictionary<string, AudioSource>           audioSources;
        Dictionary<string, AudioClip>             audioClips;
        Dictionary<string, List<AudioClip>>       sfxCollections;

        /// <summary>
        /// The dictionaries are created here, so no other method can run before OnCreated has.
        /// </summary>
        protected override void OnCreated() {
            base.OnCreated();

            audioSources    = new Dictionary<string, AudioSource>();
            audioClips      = new Dictionary<string, AudioClip>();
            sfxCollections  = new Dictionary<string, List<AudioClip>>();
        }

        /// <summary>
        /// With _autoCreate false, an unknown key yields null. Callers pass a literal bool so that
        /// overload resolution picks this private version over the public float one.
        /// </summary>
        AudioSource getAudioSource(string _key, bool _autoCreate = true) {
            AudioSource _audioSource = null;
            if (!audioSources.ContainsKey(_key)) {
                if (_autoCreate) {
                    _audioSource = gameObject.AddComponent<AudioSource>();
                    audioSources.Add(_key, _audioSource);
                }
            } else {
                _audioSource = audioSources[_key];
            }
            return _audioSource;
        }

        /// <summary>
        /// Settings apply only to a new source; an existing one keeps its volume. For example, a
        /// key first created at 0.5 stays at 0.5 when later asked for 1.
        /// </summary>
        public AudioSource getAudioSource(string _key, float _volume = 1f, bool _isOnAwake = true, bool _isLoop = false) {
            AudioSource _audioSource = getAudioSource(_key, false);
            
            if(_audioSource == null){
                _audioSource              = getAudioSource(_key, true);
                _audioSource.volume       = _volume;
                _audioSource.playOnAwake  = _isOnAwake;
                _audioSource.loop         = _isLoop;
            }

            return _audioSource;
        }

        public void playCollection(string _key, string _path, float _volume = 1f, bool _isOnAwake = true, bool _isLoop = false) {
            // All clips under the path are loaded on the first call and kept for the manager's
            // lifetime. Random.Range with int bounds excludes the upper value, so indexes 0 to
            // Count − 1 can be picked; an empty folder makes the lookup throw.
            if (!sfxCollections.ContainsKey(_path)) {
                AudioClip[] arrayAudioClip = Resources.LoadAll(_path, typeof(AudioClip)).Cast<AudioClip>().ToArray();
                sfxCollections.Add(_path, arrayAudioClip.ToList());
            }

            List<AudioClip> _audioClips = sfxCollections[_path];
            AudioClip _clip = _audioClips[Random.Range(0, _audioClips.Count)];
            play(_key, _clip, _volume, _isOnAwake, _isLoop);
        }

        public void playOneShot(string _key, string _path, float _volume = 1f, bool _isOnAwake = true, bool _isLoop = false) {
            if (!audioClips.ContainsKey(_path)) {
                AudioClip _clip = (AudioClip)Resources.Load(_path);
                audioClips.Add(_path, _clip);
            }

            AudioClip audioClip = audioClips[_path];
            playOneShot(_key, audioClip, _volume, _isOnAwake, _isLoop);
        }

        public void play(string _key, string _path, float _volume = 1f, bool _isOnAwake = true, bool _isLoop = false) {
            if (!audioClips.ContainsKey(_path)) {
                AudioClip _clip = (AudioClip)Resources.Load(_path);
                audioClips.Add(_path, _clip);
            }

            AudioClip audioClip = audioClips[_path];
            play(_key, audioClip, _volume, _isOnAwake, _isLoop);
        }

        public void playWithFade(string _key, string _path, float _volume = 1f, bool _isOnAwake = true, bool _isLoop = false) {
            if (!audioClips.ContainsKey(_path)) {
                AudioClip _clip = (AudioClip)Resources.Load(_path);
                audioClips.Add(_path, _clip);
            }

            AudioClip audioClip = audioClips[_path];
            playWithFade(_key, audioClip, _volume, _isOnAwake, _isLoop);
        }

        public void playWithFade(string _key, AudioClip _clip, float _volume = 1f, bool _isOnAwake = true, bool _isLoop = false) {
            AudioSource _audioSource = getAudioSource(_key, _volume, _isOnAwake, _isLoop);
            _audioSource.loop = _isLoop;

            // A playing source fades out over 1.5 s, swaps the clip and restarts, then fades back
            // to its earlier volume; for example, 0.8 goes to 0 and back to 0.8 over 3 s. An idle
            // source switches at once at its current volume.
            if(_audioSource.isPlaying){
                float _currentVolume = _audioSource.volume;

                DOVirtual.Float(_currentVolume, 0, 1.5f, _results => {
                    _audioSource.volume = _results;
                })
                .OnComplete(() => {
                    _audioSource.clip = _clip;
                    _audioSource.Play();
                    DOVirtual.Float(0, _currentVolume, 1.5f, _results => {
                        _audioSource.volume = _results;
                    });
                });
            } else{
                _audioSource.clip = _clip;
                _audioSource.Play();
            }
        }

        public void playOneShot(string _key, AudioClip _clip, float _volume = 1f, bool _isOnAwake = true, bool _isLoop = false) {
            AudioSource _audioSource = getAudioSource(_key, _volume, _isOnAwake, _isLoop);
            // PlayOneShot leaves the source's clip untouched and can overlap with what the source
            // already plays.
            _audioSource.PlayOneShot(_clip);
        }

        public void play(string _key, AudioClip _clip, float _volume = 1f, bool _isOnAwake = true, bool _isLoop = false) {
            AudioSource _audioSource = getAudioSource(_key, _volume, _isOnAwake, _isLoop);
            _audioSource.loop = _isLoop;
            // Replaces the source's clip, so whatever the key was playing stops and the new clip
            // starts from the beginning.
            _audioSource.clip = _clip;
            _audioSource.Play();
        }

        public void playAtPoint(string _key, AudioClip _clip, Vector3 _position, float _volume = 1f) {
            AudioSource _audioSource = getAudioSource(_key, true);
            // PlayClipAtPoint plays on a temporary object at the position, not on the keyed
            // source, at the source volume times _volume; for example, 0.5 × 0.8 = 0.4. A missing
            // key first gets a new source at the AudioSource default volume of 1.
            AudioSource.PlayClipAtPoint(_clip, _position, _audioSource.volume * _volume);
        }

        public void pause(string _key) {
            AudioSource _audioSource = getAudioSource(_key, false);
            
            if (_audioSource != null) {
                _audioSource.Pause();
            }
        }

        public void stop(string _key) {
            AudioSource _audioSource = getAudioSource(_key, false);
            
            if (_audioSource != null) {
                _audioSource.Stop();
            }
        }

        public void release(string _key) {
            AudioSource _audioSource = getAudioSource(_key, false);
            
            if (_audioSource != null) {
                stop(_key);
                // The component is destroyed and the key dropped, so a later call with the same
                // key creates a fresh source with fresh settings.
                Destroy(_audioSource);
                audioSources.Remove(_key);
            }
        }

        public void setVolume(string _key, float _volume) {
            // Unlike pause and stop, this creates the source when the key is unknown.
            AudioSource _audioSource = getAudioSource(_key, true);
            
            _audioSource.volume = _volume;
        }

        public AudioClip getClip(string _path) {
            if (!audioClips.ContainsKey(_path)) {
                AudioClip _clip = (AudioClip)Resources.Load(_path);
                audioClips.Add(_path, _clip);
            }

            return audioClips[_path];
        }

        /// <summary>
        /// Drops only the cached reference, so the next request for this path loads through
        /// Resources again.
        /// </summary>
        public void clearPoolingClip(string _path) {
            if (audioClips.ContainsKey(_path)) {
                audioClips.Remove(_path);
            }
        }

        public void clearAllPoolingClip() {
            audioClips.Clear();
        }
    }
}
