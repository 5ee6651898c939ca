// Stand-in for the Unity engine: rendering, as plain holders that draw nothing (renderers, materials,
// shaders, meshes, textures, lights, fog, cameras), with real PNG files and a plain perspective projection.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        public int sortingOrder;
        public bool useLightProbes;
        public Transform probeAnchor;
        [NonSerialized] private Material instanceMaterial;

        // The renderer's own copy of its shared material, made on first use.
        public Material material
        {
            get
            {
                if (instanceMaterial == null)
                {
                    // The copy keeps the shared material's name unchanged, while Unity adds "
                    // (Instance)" to the name of the material it makes.
                    instanceMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
                    sharedMaterial = instanceMaterial;
                }
                return instanceMaterial;
            }
            set
            {
                instanceMaterial = value;
                sharedMaterial = value;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh;
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Any name, even an unknown one, gives a new Shader here and never null, while Unity
            // returns null when no shader has that name.
            return new Shader { name = name };
        }

        public static int PropertyToID(string name)
        {
            // The ID is the string's hash, so two names can share one ID here, while Unity gives
            // each distinct name its own ID.
            return StringComparer.Ordinal.GetHashCode(name);
        }

        /// <summary>
        /// Does nothing here, while Unity prepares shader variants ahead of use.
        /// </summary>
        public static void WarmupAllShaders()
        {
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        /// <summary>
        /// Kept apart from textures set by name, so SetTexture with the main texture's property
        /// name leaves this field as it was, unlike Unity, where both name one property.
        /// </summary>
        public Texture mainTexture;
        public int renderQueue = 2000;
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            renderQueue = source.renderQueue;
            textures = new Dictionary<string, Texture>(source.textures);
            floats = new Dictionary<int, float>(source.floats);
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            textures[propertyName] = texture;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture texture;
            return textures.TryGetValue(propertyName, out texture) ? texture : null;
        }

        public void SetFloat(int nameID, float value)
        {
            floats[nameID] = value;
        }

        public void SetFloat(string propertyName, float value)
        {
            SetFloat(Shader.PropertyToID(propertyName), value);
        }

        public float GetFloat(int nameID)
        {
            float value;
            return floats.TryGetValue(nameID, out value) ? value : 0f;
        }

        internal override Object CloneAsset()
        {
            return new Material(this);
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Bounds bounds;

        public void RecalculateBounds()
        {
            if (vertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Bounds b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        internal override Object CloneAsset()
        {
            return new Mesh { name = name, vertices = (Vector3[])vertices.Clone(), uv = (Vector2[])uv.Clone(), bounds = bounds };
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [NonSerialized] private Mesh instanceMesh;

        // The filter's own copy of its shared mesh, made on first use.
        public Mesh mesh
        {
            get
            {
                if (instanceMesh == null)
                {
                    instanceMesh = sharedMesh != null ? (Mesh)sharedMesh.CloneAsset() : new Mesh();
                    sharedMesh = instanceMesh;
                }
                return instanceMesh;
            }
            set
            {
                instanceMesh = value;
                sharedMesh = value;
            }
        }
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public enum TextureFormat
    {
        ARGB32,
        RGB24,
        RGBA32
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Cubemap : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public class Texture2D : Texture
    {
        private byte[] encoded;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// The format and mip-chain arguments are ignored here.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
        }

        // Keeps the bytes and reads the size from a PNG or JPEG header.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24)
            {
                return false;
            }
            // Unlike Unity, no pixels are decoded into the texture.
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = ReadInt(data, 16);
                height = ReadInt(data, 20);
                encoded = data;
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    int length = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        height = (data[i + 5] << 8) | data[i + 6];
                        width = (data[i + 7] << 8) | data[i + 8];
                        encoded = data;
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }

        private static int ReadInt(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }

        /// <summary>
        /// Does nothing here, so no pixels come from the active render target as in Unity, and with
        /// Apply also empty, EncodeToPNG never shows rendered content.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        // A real PNG of the texture's size; its pixels are blank.
        public byte[] EncodeToPNG()
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + width * 4];
                for (int y = 0; y < height; y++)
                {
                    z.Write(row, 0, row.Length);
                }
            }
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteInt(byte[] data, int offset, int value)
        {
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] chunk = new byte[12 + data.Length];
            WriteInt(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                chunk[4 + i] = (byte)type[i];
            }
            Array.Copy(data, 0, chunk, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            WriteInt(chunk, 8 + data.Length, (int)~crc);
            s.Write(chunk, 0, chunk.Length);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int antiAliasing = 1;

        /// <summary>
        /// The depth argument is ignored here.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public void Release()
        {
        }
    }

    public class Light : Behaviour
    {
    }

    public class LightProbes : Object
    {
    }

    public class LightProbeGroup : Behaviour
    {
    }

    public class LightmapData
    {
        public Texture2D lightmapFar;
    }

    public enum LightmapsMode
    {
        NonDirectional,
        CombinedDirectional
    }

    public static class LightmapSettings
    {
        public static LightProbes lightProbes;
        public static LightmapsMode lightmapsMode;
        public static LightmapData[] lightmaps = new LightmapData[0];
    }

    public enum FogMode
    {
        Linear = 1,
        Exponential,
        ExponentialSquared
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static Color fogColor;
        public static float fogDensity;
    }

    public static class Gizmos
    {
        public static Color color;

        /// <summary>
        /// Gizmo drawing does nothing in this stub.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawIcon(Vector3 center, string name)
        {
        }
    }

    public static class StaticBatchingUtility
    {
        /// <summary>
        /// Does nothing here, while Unity combines the meshes under the root for static batching.
        /// </summary>
        public static void Combine(GameObject staticBatchRoot)
        {
        }
    }

    public class Camera : Behaviour
    {
        public static Camera current { get; internal set; }

        public float fieldOfView = 60f;
        public RenderTexture targetTexture;
        public int eventMask = -1;

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public float aspect
        {
            // Always the screen's ratio here, even with a targetTexture set, and it cannot be
            // assigned, while Unity uses the camera's pixel rect and lets it be set.
            get { return (float)Screen.width / Screen.height; }
        }

        // Renders once: scripts of the scene's renderers get OnWillRenderObject, the camera's own
        // scripts OnPostRender.
        public void Render()
        {
            current = this;
            try
            {
                foreach (Renderer renderer in FindObjectsOfType<Renderer>())
                {
                    if (renderer.enabled)
                    {
                        Engine.SendMessage(renderer.gameObject, "OnWillRenderObject", null, false, SendMessageOptions.DontRequireReceiver);
                    }
                }
                Engine.SendMessage(gameObject, "OnPostRender", null, false, SendMessageOptions.DontRequireReceiver);
            }
            finally
            {
                current = null;
            }
        }

        private float HalfHeight(float depth)
        {
            return depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z);
            if (h == 0f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(0.5f + local.x / (2f * h * aspect), 0.5f + local.y / (2f * h), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, 1f));
            // The ray starts at the camera position here, while Unity starts it on the near clip
            // plane.
            return new Ray(transform.position, far - transform.position);
        }
    }
}
