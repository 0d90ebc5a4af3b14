// Stands in for Unity's animation, camera, screen, rendering, audio and debug types (nothing is drawn or heard).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Loop = 2, PingPong = 4 }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    public class AnimationClip : Object
    {
        public float length;
        internal List<AnimationEvent> events = new List<AnimationEvent>();
        public void AddEvent(AnimationEvent evt) => events.Add(evt);
    }

    /// <summary>Plays clips for their length in scaled time; a clip that ends sends its events to its GameObject.</summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public WrapMode wrapMode;
        List<AnimationClip> clips = new List<AnimationClip>();
        [NonSerialized] AnimationClip cur;
        [NonSerialized] float t;
        [NonSerialized] string next;

        public bool isPlaying => cur is not null;
        public bool IsPlaying(string name) => cur?.name == name;
        public void AddClip(AnimationClip clip, string newName) => clips.Add(new AnimationClip { name = newName, length = clip.length, events = clip.events });
        public bool Play() => Begin(clip ?? (clips.Count > 0 ? clips[0] : null));
        public bool Play(string animation) => Begin(clips.Find(c => c.name == animation));

        public void PlayQueued(string animation)
        {
            if (cur is null) Play(animation);
            else next = animation;
        }

        public void Stop()
        {
            cur = null;
            next = null;
        }

        bool Begin(AnimationClip c)
        {
            if (c is null) return false;
            cur = c;
            t = 0;
            next = null;
            return true;
        }

        internal void Advance(float dt)
        {
            if (cur is null || (t += dt) < cur.length) return;
            if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong)
            {
                t = cur.length > 0 ? t % cur.length : 0;
                return;
            }
            var c = cur;
            cur = null;
            if (next is not null) Play(next);
            // Every event is sent once the clip ends, whatever its time; Unity sends each at its
            // own time.
            foreach (var e in c.events) go.SendMessage(e.functionName);
        }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] Dictionary<string, int> p = new Dictionary<string, int>();
        public void SetInteger(string name, int value) => p[name] = value;
        public int GetInteger(string name) => p.GetValueOrDefault(name);
        public void SetBool(string name, bool value) => p[name] = value ? 1 : 0;
        public bool GetBool(string name) => p.GetValueOrDefault(name) != 0;
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (var c in EngineLoop.Each<Camera>()) if (c.enabled && c.tag == "MainCamera") return c;
                return null;
            }
        }

        /// <summary>Perspective with a vertical field of view of 60 degrees on the 1080 x 1920 screen; z is the depth.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = 1 / MathF.Tan(30 * Mathf.Deg2Rad) / p.z;
            return new Vector3((1 + p.x * f * Screen.height / Screen.width) * Screen.width / 2, (1 + p.y * f) * Screen.height / 2, p.z);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// This stub fixes the screen at 1080 x 1920, while Unity gives the actual display or
        /// window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        internal Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public class MeshRenderer : Component
    {
        Material m;
        [NonSerialized] bool own;

        /// <summary>As in Unity, the first read gives this renderer its own copy of a shared material.</summary>
        public Material material
        {
            get
            {
                if (!own && m is not null) m = new Material(m);
                own = true;
                return m;
            }
            set
            {
                m = value;
                own = true;
            }
        }
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        [NonSerialized] bool on;
        public bool isPlaying => on;
        public void Play() => on = clip;
        public void Stop() => on = false;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawRay(Ray r) { }
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
