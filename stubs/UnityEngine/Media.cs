// Stand-in for UnityEngine's media components and assets (engine not available here): silent AudioSource that keeps time,
// Animator, ParticleSystem alive for a duration, Font, TextAsset, AudioClip, RuntimeAnimatorController.
using System;
using System.Linq;
using System.Text;

namespace UnityEngine.Experimental.Director
{
    public class DirectorPlayer : Behaviour
    {
        public void Stop() { }
    }
}

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public override string ToString() => text;
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
        public bool LoadAudioData() => true;
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f, m_Pitch = 1f, m_MinDistance = 1f, m_MaxDistance = 500f, m_SpatialBlend;
        [SerializeField] bool m_Mute, m_Loop, m_PlayOnAwake = true;
        [SerializeField] AudioRolloffMode m_RolloffMode = AudioRolloffMode.Logarithmic;
        [NonSerialized] bool playing;
        [NonSerialized] double startedAt; // unscaled time at which `offset` was the play position
        [NonSerialized] float offset;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float minDistance { get { return m_MinDistance; } set { m_MinDistance = value; } }
        public float maxDistance { get { return m_MaxDistance; } set { m_MaxDistance = value; } }
        public float spatialBlend { get { return m_SpatialBlend; } set { m_SpatialBlend = value; } }
        public AudioRolloffMode rolloffMode { get { return m_RolloffMode; } set { m_RolloffMode = value; } }

        float Length => m_Clip != null ? m_Clip.length : 0f;
        /// <summary>
        /// No sound is played; the position is worked out from unscaled time since Play times
        /// pitch, whereas Unity reads it from the audio system.
        /// </summary>
        float RawPosition => playing ? offset + (float)(Time.unscaledD - startedAt) * m_Pitch : offset;
        public bool isPlaying => playing && m_Clip != null && (m_Loop ? Length > 0f : RawPosition < Length);
        public float time
        {
            get
            {
                if (!isPlaying) return playing ? 0f : offset;
                return m_Loop && Length > 0f ? RawPosition % Length : RawPosition;
            }
            set { offset = value; startedAt = Time.unscaledD; }
        }
        public float pitch
        {
            get { return m_Pitch; }
            set { float t = time; m_Pitch = value; offset = t; startedAt = Time.unscaledD; }
        }

        public void Play()
        {
            if (m_Clip == null || !isOn) return;
            offset = 0f;
            playing = true;
            startedAt = Time.unscaledD;
        }
        public void Stop() { playing = false; offset = 0f; }

        internal override void EngineEnable() { if (m_PlayOnAwake && m_Clip != null) Play(); }
        internal override void EngineDisable() { Stop(); }
    }

    public class RuntimeAnimatorController : Object { }

    public sealed class Animator : Experimental.Director.DirectorPlayer
    {
        [SerializeField] RuntimeAnimatorController m_Controller;

        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }
        /// <summary>
        /// This does nothing here; Unity passes the value to the controller's bool parameter of
        /// that name.
        /// </summary>
        public void SetBool(string name, bool value) { }
    }

    public sealed class ParticleSystem : Component
    {
        public float duration = 1f;
        [SerializeField] bool m_PlayOnAwake = true;
        [NonSerialized] double startedAt = double.NegativeInfinity;

        /// <summary>
        /// No particles are simulated: the system counts as playing for duration seconds of scaled
        /// time after Play, while in Unity live particles and looping keep it playing.
        /// </summary>
        public bool isPlaying => Time.timeD < startedAt + duration;
        public void Play() { startedAt = Time.timeD; }
        public void Stop() { startedAt = double.NegativeInfinity; }
        public bool IsAlive(bool withChildren) =>
            isPlaying || withChildren && GetComponentsInChildren<ParticleSystem>().Any(p => p != this && p.isPlaying);

        internal override void EngineEnable() { if (m_PlayOnAwake) Play(); }
        internal override void EngineDisable() { Stop(); }
    }

    public sealed class Font : Object
    {
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
    }
}
