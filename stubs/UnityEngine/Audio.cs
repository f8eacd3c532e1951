// Stand-in for UnityEngine (the Unity engine): plain audio and animation — AudioClip, AudioSource, AudioListener, Animator, Animation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        public float length { get; set; }
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 1;
        public int samples => (int)(length * frequency);
        public AudioClip() { }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
        public static AudioClip Create(string name, float lengthSeconds) => new AudioClip(name, lengthSeconds);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip(name, frequency > 0 ? (float)lengthSamples / frequency : 0) { channels = channels, frequency = frequency };
    }

    public partial class AudioSource : Behaviour
    {
        float vol = 1f, startedAt, pausedAt = -1;
        bool playing;
        public AudioClip clip { get; set; }
        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float panStereo { get; set; }
        public int priority { get; set; } = 128;
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float spatialBlend { get; set; }
        static float Now => Time.realtimeSinceStartup;
        float Length => clip == null ? 0 : clip.length / Math.Max(Math.Abs(pitch), 1e-3f);
        // Playing until the clip's length has passed (simulated time), unless looping.
        public bool isPlaying => playing && pausedAt < 0 && clip != null && (loop || Now - startedAt < Length);
        public float time
        {
            get { if (!isPlaying || clip == null) return pausedAt >= 0 ? pausedAt : 0; float t = (Now - startedAt) * pitch; return loop && clip.length > 0 ? t % clip.length : t; }
            set { startedAt = Now - value / Math.Max(Math.Abs(pitch), 1e-3f); }
        }
        public void Play() { playing = clip != null; startedAt = Now; pausedAt = -1; }
        /// <summary>
        /// The delay is ignored and the clip starts at once, unlike Unity, which holds playback
        /// back by that many samples.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) { Play(); startedAt += delay; }
        public void Stop() { playing = false; pausedAt = -1; }
        public void Pause() { if (isPlaying) pausedAt = Now - startedAt; }
        public void UnPause() { if (pausedAt >= 0) { startedAt = Now - pausedAt; pausedAt = -1; } }
        public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1f);
        /// <summary>
        /// Nothing plays and volumeScale is ignored: the clip is only kept in LastOneShot. Unity
        /// plays it alongside the source's current clip.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale) { LastOneShot = c; }
        public AudioClip LastOneShot { get; private set; }
        /// <summary>
        /// An empty body: no sound plays and no object is made, unlike Unity, which creates an
        /// audio source at the position to play the clip and then destroys it.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume = 1f) { }
        internal override void EngineActivated() { if (playOnAwake && enabled && clip != null) Play(); }
    }

    public partial class AudioListener : Behaviour
    {
        static float vol = 1f;
        public static float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        public static bool pause { get; set; }
        internal static void Reset() { vol = 1f; pause = false; }
    }

    public partial class RuntimeAnimatorController : Object { }
    public partial class Avatar : Object { }

    public partial struct AnimatorStateInfo
    {
        internal string stateName;
        internal float len;
        public int nameHash => Animator.StringToHash(stateName ?? "");
        public int fullPathHash => Animator.StringToHash("Base Layer." + (stateName ?? ""));
        public int shortNameHash => nameHash;
        public float length => len;
        public float normalizedTime { get; internal set; }
        /// <summary>
        /// These are fixed answers: loop is always true, tagHash is 0 and IsTag is false whatever
        /// the state. In Unity they come from the controller's state.
        /// </summary>
        public bool loop => true;
        public int tagHash => 0;
        public bool IsName(string name) => name == stateName || name == "Base Layer." + stateName;
        public bool IsTag(string tag) => false;
    }

    public enum AnimatorCullingMode { AlwaysAnimate, BasedOnRenderers, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public partial class Animator : Behaviour
    {
        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public readonly List<string> Triggers = new List<string>();
        string state;
        float stateStart;
        public float speed { get; set; } = 1f;
        public bool fireEvents { get; set; } = true;
        public bool applyRootMotion { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public int layerCount => 1;
        // Clip length reported for every state (seconds).
        public float StateLength { get; set; } = 1f;

        public static int StringToHash(string name)
        {
            uint h = 2166136261; foreach (char c in name) { h ^= c; h *= 16777619; }
            int r = (int)h; lock (hashNames) hashNames[r] = name; return r;
        }
        static string NameOf(int hash) { lock (hashNames) return hashNames.TryGetValue(hash, out var n) ? n : hash.ToString(); }

        T Get<T>(string n) => parameters.TryGetValue(n, out var v) && v is T t ? t : default;
        /// <summary>
        /// The trigger's name becomes the current state at once. In Unity a trigger only sets a
        /// parameter, and any change of state follows the controller's transitions.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; Triggers.Add(name); state = name; stateStart = Time.time; }
        public void SetTrigger(int id) => SetTrigger(NameOf(id));
        public void ResetTrigger(string name) => parameters[name] = false;
        public void ResetTrigger(int id) => ResetTrigger(NameOf(id));
        public void SetBool(string name, bool v) => parameters[name] = v;
        public void SetBool(int id, bool v) => SetBool(NameOf(id), v);
        public bool GetBool(string name) => Get<bool>(name);
        public bool GetBool(int id) => GetBool(NameOf(id));
        public void SetInteger(string name, int v) => parameters[name] = v;
        public void SetInteger(int id, int v) => SetInteger(NameOf(id), v);
        public int GetInteger(string name) => Get<int>(name);
        public int GetInteger(int id) => GetInteger(NameOf(id));
        public void SetFloat(string name, float v) => parameters[name] = v;
        /// <summary>
        /// The damping arguments are ignored and the value is set at once, unlike Unity, which
        /// moves it toward the value over dampTime.
        /// </summary>
        public void SetFloat(string name, float v, float dampTime, float deltaTime) => parameters[name] = v;
        public void SetFloat(int id, float v) => SetFloat(NameOf(id), v);
        public float GetFloat(string name) => Get<float>(name);
        public float GetFloat(int id) => GetFloat(NameOf(id));
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            state = stateName;
            stateStart = Time.time - (float.IsInfinity(normalizedTime) ? 0 : normalizedTime * StateLength);
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(NameOf(stateNameHash), layer, normalizedTime);
        /// <summary>
        /// There is no blend: the state switches at once and transitionDuration is ignored, unlike
        /// Unity. So IsInTransition is always false.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(stateName, layer, normalizedTime);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { stateName = state, len = StateLength, normalizedTime = StateLength > 0 ? (Time.time - stateStart) * speed / StateLength : 0 };
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;
        public void Rebind() { state = null; parameters.Clear(); }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public partial class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float frameRate { get; set; } = 60f;
    }

    public partial class AnimationState
    {
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float weight { get; set; } = 1f;
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length => clip?.length ?? 1f;
        public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }
        public int layer { get; set; }
    }

    public partial class Animation : Behaviour, IEnumerable
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        string playing; float startedAt;
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : null;
        public void AddClip(AnimationClip c, string name) => states[name] = new AnimationState { name = name, clip = c, wrapMode = c?.wrapMode ?? WrapMode.Default };
        public void RemoveClip(string name) => states.Remove(name);
        public int GetClipCount() => states.Count;
        AnimationState State(string name) { if (!states.TryGetValue(name, out var s)) states[name] = s = new AnimationState { name = name, clip = name == clip?.name ? clip : null }; return s; }
        public bool Play() => Play(clip?.name ?? states.Keys.FirstOrDefault());
        public bool Play(PlayMode mode) => Play();
        /// <summary>
        /// The mode is ignored, and a name with no clip still gets a state and returns true. Unity
        /// returns false when no clip of that name can be played.
        /// </summary>
        public bool Play(string name, PlayMode mode = PlayMode.StopSameLayer)
        {
            if (name == null) return false;
            var s = State(name); s.time = 0; s.enabled = true; playing = name; startedAt = Time.time; return true;
        }
        public void CrossFade(string name, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) => Play(name);
        /// <summary>
        /// This plays at once instead of queueing and returns the state itself. Unity waits as the
        /// queue mode says and returns a duplicated state.
        /// </summary>
        public AnimationState PlayQueued(string name, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer) { Play(name); return State(name); }
        public void Stop() { playing = null; foreach (var s in states.Values) s.enabled = false; }
        public void Stop(string name) { if (playing == name) Stop(); }
        public void Rewind() { startedAt = Time.time; }
        /// <summary>
        /// An empty body: no pose is sampled, unlike Unity.
        /// </summary>
        public void Sample() { }
        public bool IsPlaying(string name) => name == playing && isPlaying;
        public bool isPlaying
        {
            get
            {
                if (playing == null) return false;
                var s = State(playing); var wm = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
                return wm == WrapMode.Loop || wm == WrapMode.PingPong || wm == WrapMode.ClampForever || (Time.time - startedAt) * s.speed < s.length;
            }
        }
        public IEnumerator GetEnumerator() => states.Values.ToList().GetEnumerator();
    }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
}
