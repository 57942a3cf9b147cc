// Stand-in for UnityEngine's audio: AudioClip (a silent placeholder, 1 second long) and AudioSource, which plays
// nothing but keeps its state: Play/PlayDelayed/PlayOneShot start it, Stop ends it, and a clip that is not looping
// stops by itself after its length (divided by the pitch) in unscaled time, as sound does not follow Time.timeScale.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>A silent placeholder clip (what Resources.Load gives for audio).</summary>
        internal AudioClip() { }

        public float length { get; internal set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        private bool playing;
        private float startTime;      // unscaled time the clip starts (after a PlayDelayed delay)
        private float oneShotsEnd;    // unscaled time the last PlayOneShot ends

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying
        {
            get
            {
                if (!isActiveAndEnabled) return false;
                float now = Time.unscaledTime;
                return (playing && !ClipEnded(now)) || now < oneShotsEnd;
            }
        }

        private bool ClipEnded(float now)
        {
            if (clip == null) return true;
            if (loop || pitch == 0f) return false;
            return now >= startTime + clip.length / Mathf.Abs(pitch);
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            if (!CanPlay()) return;
            playing = true;
            startTime = Time.unscaledTime + delay;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !CanPlay()) return;
            float end = pitch == 0f ? float.PositiveInfinity : Time.unscaledTime + clip.length / Mathf.Abs(pitch);
            if (end > oneShotsEnd) oneShotsEnd = end;
        }

        public void Stop()
        {
            playing = false;
            oneShotsEnd = 0f;
        }

        private bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        private void OnEnable()
        {
            if (playOnAwake && clip != null) Play();
        }

        private void OnDisable()
        {
            Stop();
        }
    }
}
