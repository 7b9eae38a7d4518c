// Stand-in for the Unity engine: meshes, renderers with world bounds, Graphics recording what it
// was asked to draw, Camera, Light, audio, particles and Resources.Load. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Plain-data imitations of Unity rendering, audio and resource classes; draw and one-shot
    /// requests are only kept in lists for the host.
    /// </summary>
    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public class Material : Object { }

    public class Texture : Object
    {
        public int width = 1;
        public int height = 1;
    }

    public class Sprite : Object
    {
        public Texture texture;
        public Vector4 border;
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh
        {
            get => sharedMesh;
            set => sharedMesh = value;
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial;
        public Material material
        {
            get => sharedMaterial;
            set => sharedMaterial = value;
        }
        public Bounds bounds
        {
            get
            {
                var f = GetComponent<MeshFilter>();
                return f == null || f.sharedMesh == null ? new Bounds(transform.position, Vector3.zero) : WorldBox(transform, f.sharedMesh.bounds);
            }
        }

        // The axis-aligned world box around a local box taken through the transform.
        internal static Bounds WorldBox(Transform t, Bounds local)
        {
            var b = new Bounds(t.TransformPoint(local.center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                var corner = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                b.Encapsulate(t.TransformPoint(corner));
            }
            return b;
        }
    }

    public class MeshRenderer : Renderer { }

    public class LODGroup : Component
    {
        public bool enabled { get; set; } = true;
    }

    public static class Graphics
    {
        // Host part: what DrawMeshInstanced was asked to draw this frame.
        public static readonly List<(Mesh mesh, int submesh, Material material, Matrix4x4[] matrices)> calls = new List<(Mesh, int, Material, Matrix4x4[])>();

        /// <summary>
        /// Unlike Unity, which renders the instances, this only appends the arguments to calls,
        /// which is never cleared here.
        /// </summary>
        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices) => calls.Add((mesh, submeshIndex, material, matrices));
    }

    public class Camera : Behaviour { }

    public class Light : Behaviour { }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }

        // Host part: every clip played through PlayOneShot, with its volume.
        [NonSerialized] public readonly List<(AudioClip clip, float volume)> shots = new List<(AudioClip, float)>();

        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip c, float volumeScale = 1f) => shots.Add((c, volumeScale));
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public static class Resources
    {
        // A TextAsset from a file under Resources/ beside the program; other assets are blank
        // placeholders named after their path.
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        /// <summary>
        /// Unity gives null for any missing asset; here only a TextAsset without a matching file
        /// gives null, and other types give a new blank instance.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (type == typeof(TextAsset))
            {
                string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
                string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
                return file == null ? null : new TextAsset { name = path, text = File.ReadAllText(file) };
            }
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = path;
            return o;
        }
    }
}
