// Stand-in for the Unity engine: maths, time, input, physics and audio types, with only the members
// the game's scripts call and what the host (example/) needs. No real physics and no sound.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
        }

        public static float Distance(Vector2 a, Vector2 b)
        {
            return MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }

        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            float d = Distance(current, target);
            if (d <= maxDistanceDelta || d == 0)
            {
                return target;
            }
            return new Vector2(current.x + (target.x - current.x) / d * maxDistanceDelta, current.y + (target.y - current.y) / d * maxDistanceDelta);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public Vector3 normalized
        {
            get
            {
                float m = MathF.Sqrt(x * x + y * y + z * z);
                return m > 1e-5f ? this * (1 / m) : zero;
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public override bool Equals(object other)
        {
            return other is Vector3 v && x == v.x && y == v.y && z == v.z;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y, z);
        }
    }

    public struct Quaternion
    {
        /// <summary>Host: the angles it was made from.</summary>
        public Vector3 eulerAngles;

        public static Quaternion identity
        {
            get { return new Quaternion(); }
        }

        /// <summary>
        /// Angles are kept as given: Euler(0, 0, -135) reads back z -135, where Unity normalizes
        /// eulerAngles into 0 to 360 and gives 225.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { eulerAngles = new Vector3(x, y, z) };
        }
    }

    public static class Mathf
    {
        public const float Rad2Deg = 57.29578f;

        public static float Atan2(float y, float x)
        {
            return MathF.Atan2(y, x);
        }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed step of 1/60 s; in Unity deltaTime is the measured time of the last frame.
        /// </summary>
        public const float deltaTime = 1f / 60;

        /// <summary>Host: game time, advanced by Engine.Frame.</summary>
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        A,
        R,
        Tab,
        Escape
    }

    public static class Input
    {
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>
        /// The set value comes back at once; Unity's keyboard axes ramp toward it over several
        /// frames.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out float v) ? v : 0;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        /// <summary>Host: holds an axis at a value until set again.</summary>
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        /// <summary>Host: the key is down in the next frame only.</summary>
        public static void PressKey(KeyCode key)
        {
            pressed.Add(key);
        }

        internal static void NextFrame()
        {
            down = pressed;
            pressed = new HashSet<KeyCode>();
        }

        internal static void Clear()
        {
            axes.Clear();
            pressed.Clear();
            down.Clear();
        }
    }

    public static class Application
    {
        /// <summary>Host: set once the game asked to quit.</summary>
        public static bool quitRequested { get; internal set; }

        public static void Quit()
        {
            quitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return random.Next(minInclusive, maxExclusive);
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            // NextDouble stays under 1, so the maximum is never returned, though Unity's float
            // Range includes it.
            return minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
    }

    /// <summary>The one collider shape the stand-in knows: a circle around its object's position.</summary>
    public class CircleCollider2D : Collider2D
    {
        public float radius;
    }

    public class Collision2D
    {
        public Transform transform;
        public ContactPoint2D[] contacts;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Animator : Component
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(name, out bool v) && v;
        }
    }

    public class AudioClip : Object
    {
        public string name;
        public float length;

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        float until;

        /// <summary>Host: the clip last started.</summary>
        public AudioClip playing { get; private set; }

        public bool isPlaying
        {
            get { return Time.time < until; }
        }

        /// <summary>
        /// This replaces what isPlaying and playing report, cutting short a looped Play; in Unity a
        /// one-shot plays over the source's clip without stopping it.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot)
        {
            playing = oneShot;
            until = Time.time + oneShot.length;
        }

        public void Play()
        {
            playing = clip;
            until = loop ? float.PositiveInfinity : Time.time + clip.length;
        }
    }
}
