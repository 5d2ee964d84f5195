// Stand-in for Unity's UnityEngine.Video (not the real engine): a VideoPlayer's play time runs on StandInHost's frame loop; no picture or sound is output.
using System.Collections.Generic;

namespace UnityEngine.Video {
    public sealed class VideoClip : Object {
        public double length { get; private set; }

        internal VideoClip() { }

        // Host side: a clip of the given length in seconds, as an imported video would be.
        public static VideoClip StandInCreate(string name, double length) {
            return new VideoClip { name = name, length = length };
        }
    }

    public sealed class VideoPlayer : Behaviour {
        public delegate void EventHandler(VideoPlayer source);

        static readonly List<VideoPlayer> playing = new List<VideoPlayer>();
        readonly Dictionary<ushort, float> directAudioVolumes = new Dictionary<ushort, float>();

        static VideoPlayer() {
            StandInHost.FrameUpdate += Advance;
            StandInHost.Resetting += playing.Clear;
        }

        // Raised when the play time reaches the clip's length; the player then stops there.
        public event EventHandler loopPointReached;

        public VideoClip clip { get; set; }
        public double length => clip != null ? clip.length : 0;
        public double time { get; private set; }
        public float playbackSpeed { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        public void Play() {
            if (isPlaying) return;
            if (length > 0 && time >= length) time = 0;
            isPlaying = true;
            playing.Add(this);
        }

        public void Stop() {
            isPlaying = false;
            time = 0;
            playing.Remove(this);
        }

        public void SetDirectAudioVolume(ushort trackIndex, float volume) { directAudioVolumes[trackIndex] = volume; }

        public float GetDirectAudioVolume(ushort trackIndex) { return directAudioVolumes.TryGetValue(trackIndex, out float v) ? v : 1f; }

        // Each frame a playing, enabled player moves on by Time.deltaTime * playbackSpeed.
        static void Advance() {
            foreach (var player in playing.ToArray()) {
                if (player == null) { playing.Remove(player); continue; }
                if (!player.isActiveAndEnabled) continue;
                player.time += Time.deltaTime * player.playbackSpeed;
                if (player.length <= 0 || player.time < player.length) continue;
                player.time = player.length;
                player.isPlaying = false;
                playing.Remove(player);
                try {
                    player.loopPointReached?.Invoke(player);
                } catch (System.Exception e) {
                    Debug.LogException(e);
                }
            }
        }
    }
}
