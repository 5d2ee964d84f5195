// Stand-in for Unity's audio (not the real engine): AudioSource keeps what it would play and whether it plays; no sound is output.
namespace UnityEngine {
    public class AudioClip : Object {
        // Assets are made by Resources (a placeholder named after its file).
        internal AudioClip() { }
    }

    public class AudioSource : Behaviour {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        // Playing lasts until Stop or Pause: placeholder clips carry no length to run out.
        public bool isPlaying { get; private set; }

        // Host side: the last clip given to PlayOneShot, which leaves clip and isPlaying alone.
        public AudioClip StandInLastOneShot { get; private set; }

        public void Play() { isPlaying = clip != null; }

        public void Pause() { isPlaying = false; }

        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip clip) { StandInLastOneShot = clip; }

        // Plays the clip from a new "One shot audio" object at the position (it stays: placeholder clips have no length to end).
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
        }
    }
}
