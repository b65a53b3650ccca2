// Stand-in for Unity's engine (legacy Animation, Mecanim Animator): not Unity itself. Nothing moves; an animation
// plays for its clip's length in game time and then reports that it is not playing; Animator parameters are kept.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    [System.Serializable]
    public class AnimationState
    {
        float m_Start;
        bool m_Enabled;
        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; wrapMode = clip.wrapMode; }
        public AnimationClip clip { get; }
        public string name { get; }
        public float length => clip.length;
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float time { get { return m_Enabled ? Time.time - m_Start : 0f; } set { m_Start = Time.time - value; } }
        public float normalizedTime { get { return length == 0f ? 1f : time / length; } set { time = value * length; } }
        /// <summary>On while playing; a clip that does not loop ends after its length.</summary>
        public bool enabled
        {
            get { return m_Enabled && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || time < length); }
            set { if (value && !m_Enabled) m_Start = Time.time; m_Enabled = value; }
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        /// <summary>The default clip, played by Play().</summary>
        public AnimationClip clip { get; set; }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_States.RemoveAll(s => s.name == newName);
            m_States.Add(new AnimationState(clip, newName));
            if (this.clip == null) this.clip = clip;
        }
        public AnimationState this[string name] => m_States.FirstOrDefault(s => s.name == name);
        public AnimationClip GetClip(string name) { return this[name]?.clip; }
        public int GetClipCount() { return m_States.Count; }
        public IEnumerator GetEnumerator() { return m_States.ToList().GetEnumerator(); }

        public bool Play() { AnimationState s = m_States.FirstOrDefault(x => x.clip == clip); return s != null && Play(s.name); }
        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (AnimationState o in m_States) o.enabled = false;
            s.enabled = true; s.time = 0f; s.weight = 1f;
            return true;
        }
        public void Stop() { foreach (AnimationState s in m_States) s.enabled = false; }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) s.enabled = false; }
        public void Rewind() { foreach (AnimationState s in m_States) s.time = 0f; }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }
        public bool isPlaying => m_States.Any(s => s.enabled);
    }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public int tagHash { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    /// <summary>Keeps parameters and the state last played; no controller is read, so no transitions happen.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
        AnimatorStateInfo m_State;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        /// <summary>
        /// This is always one when a controller is set, whereas Unity reports the number of layers
        /// the controller defines.
        /// </summary>
        public int layerCount => runtimeAnimatorController == null ? 0 : 1;

        /// <summary>The CRC-32 of the name, as Unity's state and parameter ids are.</summary>
        public static int StringToHash(string name) { return (int)Crc32.Of(System.Text.Encoding.UTF8.GetBytes(name ?? "")); }

        T Get<T>(int id) { return m_Params.TryGetValue(id, out object v) && v is T t ? t : default(T); }
        public bool GetBool(int id) { return Get<bool>(id); }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        /// <summary>
        /// Any id is stored here, since no controller is read. Unity sets only parameters its
        /// controller defines and logs a warning for others.
        /// </summary>
        public void SetBool(int id, bool value) { m_Params[id] = value; }
        public int GetInteger(int id) { return Get<int>(id); }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { m_Params[id] = value; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { m_Params[id] = value; }

        public void Play(string stateName) { Play(StringToHash(stateName), -1, 0f); }
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            m_State = new AnimatorStateInfo { fullPathHash = stateNameHash, tagHash = m_State.tagHash, normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime };
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return m_State; }
        /// <summary>No transition is ever under way.</summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return default(AnimatorStateInfo); }
    }

    internal static class Crc32
    {
        public static uint Of(IEnumerable<byte> data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }
}
