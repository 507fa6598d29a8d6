// Stand-in for UnityEngine's AudioSource, AudioClip and AudioHighPassFilter, and UnityEngine.Audio's
// AudioMixer. No sound is made: a source plays for its clip's length.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        float playTime;
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            playTime = 0;
        }

        public void Stop() => isPlaying = false;

        internal override void Tick()
        {
            if (!isPlaying || loop) return;
            playTime += 1f / 60f;
            if (playTime >= clip.length) isPlaying = false;
        }
    }

    public class AudioHighPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>
        /// Any name is stored and true returned, unlike Unity, which gives false when the mixer
        /// exposes no parameter of that name.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}
