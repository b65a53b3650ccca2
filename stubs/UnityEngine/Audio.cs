// Stand-in for Unity's engine (AudioClip, AudioSource, AudioListener): not Unity itself. Nothing is heard; a source
// plays for its clip's length (in real time, at its pitch) and then reports that it is not playing.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        int m_Samples, m_Frequency;
        public float length => m_Frequency == 0 ? 0f : (float)m_Samples / m_Frequency;
        /// <summary>A clip of that many samples per channel; the host makes clips this way.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Samples = lengthSamples, m_Frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        [System.NonSerialized] float m_Started = -1f;
        AudioClip m_Clip;
        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; m_Started = -1f; } }
        public bool loop { get; set; }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        float m_Volume = 1f;
        public float pitch { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public bool isPlaying => m_Clip != null && m_Started >= 0f && (loop || (Time.unscaledTime - m_Started) * Mathf.Abs(pitch) < m_Clip.length);
        public void Play() { m_Started = Time.unscaledTime; }
        public void Stop() { m_Started = -1f; }
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
    }
}
