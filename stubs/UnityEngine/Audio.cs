// Stand-in for the Unity engine: AudioSource, AudioClip, AudioListener and UnityEngine.Audio's mixer, held as data (no audio device; playback time follows the frame clock).
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> pars = new Dictionary<string, float>();
        /// <summary>
        /// Stores any name and always returns true in this stub; Unity's mixer returns false for a
        /// parameter that is not exposed.
        /// </summary>
        public bool SetFloat(string name, float value) { pars[name] = value; return true; }
    }
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine
{
    using UnityEngine.Audio;

    public class AudioClip : Object
    {
        float[] data = new float[0];
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        public bool SetData(float[] data, int offsetSamples)
        {
            if (this.data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) this.data[(offsetSamples * channels + i) % this.data.Length] = data[i];
            return true;
        }
        public bool GetData(float[] data, int offsetSamples)
        {
            if (this.data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) data[i] = this.data[(offsetSamples * channels + i) % this.data.Length];
            return true;
        }
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, panStereo, spatialBlend, minDistance = 1f, maxDistance = 500f;
        public int priority = 128;
        public bool loop;
        public AudioMixerGroup outputAudioMixerGroup;
        bool playing, paused;
        float startAt, pos;

        float Elapsed => paused ? pos : (Time.unscaledTime - startAt) * Mathf.Abs(pitch);
        public bool isPlaying => playing && !paused && (clip == null || loop || Elapsed <= clip.length);
        public float time
        {
            get
            {
                if (clip == null || !playing) return paused ? pos : 0f;
                float e = Elapsed;
                return loop && clip.length > 0f ? e % clip.length : Mathf.Min(e, clip.length);
            }
            set { pos = value; startAt = Time.unscaledTime - value / Mathf.Max(Mathf.Abs(pitch), 1e-6f); }
        }
        public int timeSamples
        {
            get => clip == null ? 0 : (int)(time * clip.frequency);
            set => time = clip == null ? 0f : (float)value / clip.frequency;
        }
        public void Play() { float t = paused ? pos : 0f; paused = false; playing = true; time = t; }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which plays the clip once through this source
        /// on top of whatever it is already playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
        public void Stop() { playing = paused = false; pos = 0f; }
    }
}
