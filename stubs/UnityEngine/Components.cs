// Stand-in for the Unity engine: the built-in components and assets that the scripts use. Physics
// casts rays and spheres against world-aligned BoxColliders; Camera projects points; Animator,
// AudioSource, textures and Material only hold or log what they are given. Nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    // A world-aligned box from its position and scale; the rotation is ignored.
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Cast(ray.origin, 0f, ray.direction, out hitInfo, float.PositiveInfinity); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Cast(ray.origin, 0f, ray.direction, out hitInfo, maxDistance); }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(origin, radius, direction, out hitInfo, maxDistance);
        }

        // The nearest box hit wins; a box that holds the start is not hit; triggers are hit.
        static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            float best = maxDistance;
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled) continue;
                Vector3 s = box.transform.lossyScale;
                Vector3 c = box.transform.position + Vector3.Scale(box.center, s);
                Vector3 half = Vector3.Scale(box.size, s) * 0.5f;
                float near = 0f, far = best;
                bool inside = true;
                for (int i = 0; i < 3; i++)
                {
                    float h = Math.Abs(half[i]) + radius, lo = c[i] - h, hi = c[i] + h;
                    inside &= origin[i] > lo && origin[i] < hi;
                    if (Math.Abs(d[i]) < 1e-7f)
                    {
                        if (origin[i] < lo || origin[i] > hi) far = -1f;
                        continue;
                    }
                    float t1 = (lo - origin[i]) / d[i], t2 = (hi - origin[i]) / d[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (inside || near > far) continue;
                best = near;
                hitInfo = new RaycastHit { point = origin + d * near, distance = near, collider = box };
            }
            return hitInfo.collider != null;
        }
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        /// <summary>
        /// Screen size and field of view are fixed here; Unity uses the camera's fieldOfView and
        /// the screen or targetTexture size in pixels.
        /// </summary>
        const float Width = 1920f, Height = 1080f, FieldOfView = 60f;

        // The first active camera tagged MainCamera.
        public static Camera main
        {
            get { return Array.Find(Object.FindObjectsOfType<Camera>(), c => c.enabled && c.tag == "MainCamera"); }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = Height / 2f / (float)Math.Tan(FieldOfView * Mathf.Deg2Rad / 2f), z = Math.Abs(p.z) < 1e-5f ? 1e-5f : p.z;
            return new Vector3(Width / 2f + p.x * f / z, Height / 2f + p.y * f / z, p.z);
        }
    }

    // Remembers the parameters it is given; nothing is animated.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public string lastTrigger { get; private set; }

        public void SetTrigger(string name) { lastTrigger = name; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
    }

    public class AudioClip : Object { }

    // Logs what it would play.
    public class AudioSource : Behaviour
    {
        public bool playOnAwake = true;

        public void PlayOneShot(AudioClip clip) { Debug.Log("Sound " + clip.name); }
        public void Play() { Debug.Log("Play audio on " + name); }
        /// <summary>
        /// Does nothing here; Unity pauses the playing sound.
        /// </summary>
        public void Pause() { }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is dropped here; Unity keeps it as the texture's depth.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Sprite : Object { }

    public class Canvas : Behaviour { }

    // Holds named colours and values.
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : default; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float f) ? f : 0f; }
    }
}
