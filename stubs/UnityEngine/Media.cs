// Stand-in for UnityEngine's lights, renderers, materials, textures, sound, animation, particles, Resources, Debug and Time (Unity 4): they hold their state; nothing is drawn or heard
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds the state that scripts set on lights, renderers, materials, sound, animation and
    /// particles, and steps sound and animation forward in Tick by a fixed time step; nothing is
    /// drawn or heard.
    /// </summary>
    public enum LightType
    {
        Spot, Directional, Point
    }

    public enum WrapMode
    {
        Once = 1, Loop = 2
    }

    public static class Time
    {
        /// <summary>
        /// Always 0.02 here, unlike Unity, where it is the measured duration of the last frame.
        /// </summary>
        public static float deltaTime
        {
            get { return 0.02f; }
        }

        public static float fixedDeltaTime
        {
            get { return 0.02f; }
        }

        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        /// <summary>
        /// Prints only the exception type, the message and the first stack-trace line, where Unity
        /// logs the whole exception with its full trace.
        /// </summary>
        public static void LogException(Exception exception)
        {
            string trace = exception.StackTrace ?? "";
            Console.WriteLine("Exception: " + exception.GetType().Name + ": " + exception.Message + " " + trace.Split('\n')[0].Trim());
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            Object asset;
            Engine.resources.TryGetValue(path, out asset);
            return asset;
        }
    }

    public class Shader : Object
    {
        static Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// Any name yields a shader here, created on first request and reused afterwards, where
        /// Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!shaders.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();

        public Shader shader;
        public Color color = Color.white;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetFloat(string propertyName, float value)
        {
            floats[propertyName] = value;
        }

        public float GetFloat(string propertyName)
        {
            float value;
            floats.TryGetValue(propertyName, out value);
            return value;
        }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Font : Object
    {
    }

    public class Mesh : Object
    {
    }

    public class MeshFilter : Component
    {
    }

    public class Renderer : Component
    {
        bool own;

        public bool enabled = true, castShadows = true;
        public Material sharedMaterial;

        public Material material
        {
            get
            {
                if (!own)
                {
                    sharedMaterial = sharedMaterial ? new Material(sharedMaterial) : new Material(Shader.Find("Diffuse"));
                    own = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                own = true;
            }
        }

        public Material[] materials
        {
            get { return new Material[] { material }; }
        }

        internal override void Cloned()
        {
            own = false;
        }

        protected internal override string Shows()
        {
            return enabled ? Engine.Format("renderer a={0:0.00}", sharedMaterial ? sharedMaterial.color.a : 1) : null;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public float range = 10, intensity = 1, spotAngle = 30;

        protected internal override string Shows()
        {
            return enabled ? Engine.Format("light {0} range={1:0.0} i={2:0.00}", type, range, intensity) : null;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>
        /// The channels, _3D and stream arguments are ignored and no sample data exists; only the
        /// name and the length in seconds are kept.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.length = (float)lengthSamples / frequency;
            return clip;
        }
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        List<KeyValuePair<AudioClip, float>> shots = new List<KeyValuePair<AudioClip, float>>();

        public AudioClip clip;
        public float volume = 1, pitch = 1, time;
        public bool loop, playOnAwake = true;

        public bool isPlaying
        {
            get { return playing || shots.Count > 0; }
        }

        public void Play()
        {
            playing = clip != null;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null)
            {
                shots.Add(new KeyValuePair<AudioClip, float>(clip, clip.length));
            }
        }

        public void Stop()
        {
            playing = false;
            time = 0;
            shots.Clear();
        }

        public void Pause()
        {
            playing = false;
        }

        internal override void Wake()
        {
            awoken = true;
            if (playOnAwake)
            {
                Play();
            }
        }

        internal override void Cloned()
        {
            shots = new List<KeyValuePair<AudioClip, float>>();
        }

        internal override void Tick()
        {
            if (!enabled)
            {
                return;
            }
            if (playing)
            {
                // Playback advances by the fixed step whatever the pitch, where Unity plays faster
                // or slower with pitch.
                time += Time.deltaTime;
                if (time >= clip.length)
                {
                    time = loop && clip.length > 0 ? time % clip.length : 0;
                    playing = loop;
                }
            }
            shots = shots.ConvertAll(s => new KeyValuePair<AudioClip, float>(s.Key, s.Value - Time.deltaTime)).FindAll(s => s.Value > 0);
        }

        protected internal override string Shows()
        {
            List<string> sounds = new List<string>();
            if (playing)
            {
                sounds.Add(clip.name);
            }
            foreach (KeyValuePair<AudioClip, float> shot in shots)
            {
                sounds.Add(shot.Key.name);
            }
            return sounds.Count > 0 && enabled ? Engine.Format("sound {0} v={1:0.00}", string.Join(", ", sounds), volume) : null;
        }
    }

    public class AnimationClip : Object
    {
        public float length;
        public WrapMode wrapMode;
    }

    public class AnimationState
    {
        internal AnimationClip clip;
        internal bool enabled;

        public string name;
        public float speed = 1, time;

        public float length
        {
            get { return clip.length; }
        }

        internal AnimationState Copy()
        {
            return (AnimationState)MemberwiseClone();
        }

        /// <summary>
        /// Empty here; Unity limits the animation to that transform and its children.
        /// </summary>
        public void AddMixingTransform(Transform mix)
        {
        }
    }

    public class Animation : Behaviour
    {
        List<AnimationState> states = new List<AnimationState>();

        public AnimationState this[string name]
        {
            get { return states.Find(s => s.name == name); }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState state = new AnimationState();
            state.clip = clip;
            state.name = newName;
            states.Add(state);
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.enabled;
        }

        /// <summary>
        /// Switches at once and turns off every other state, where Unity fades over a default of
        /// 0.3 seconds.
        /// </summary>
        public void CrossFade(string animation)
        {
            AnimationState state = this[animation];
            if (state != null)
            {
                states.ForEach(s => s.enabled = false);
                state.enabled = true;
            }
        }

        /// <summary>
        /// targetWeight only decides on or off, and fadeLength is ignored; Unity fades the state's
        /// weight toward targetWeight over fadeLength.
        /// </summary>
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            AnimationState state = this[animation];
            if (state != null)
            {
                state.enabled = targetWeight > 0;
            }
        }

        internal override void Cloned()
        {
            states = states.ConvertAll(s => s.Copy());
        }

        internal override void Tick()
        {
            foreach (AnimationState s in states)
            {
                if (s.enabled && enabled)
                {
                    s.time += s.speed * Time.deltaTime;
                    if (s.clip.wrapMode == WrapMode.Loop)
                    {
                        s.time = s.length > 0 ? (s.time % s.length + s.length) % s.length : 0;
                    }
                    else if (s.time > s.length || s.time < 0)
                    {
                        s.enabled = false;
                        s.time = 0;
                    }
                }
            }
        }

        protected internal override string Shows()
        {
            List<AnimationState> playing = states.FindAll(s => s.enabled);
            return playing.Count > 0 && enabled ? "anim " + string.Join(", ", playing.ConvertAll(s => s.name)) : null;
        }
    }

    public class ParticleSystem : Component
    {
        bool playing = true;

        public bool enableEmission = true;

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        protected internal override string Shows()
        {
            return playing && enableEmission ? "particles" : null;
        }
    }
}
