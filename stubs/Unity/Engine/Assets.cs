// Stand-in for the Unity engine API (TextAsset, Texture2D, Mesh, MeshFilter, Renderer, Material, Shader, Camera,
// Rendering.GraphicsSettings and the enums the editor code names): plain data objects. Image decoding hands on to the
// StbImageSharp package, PNG encoding to the BigGustave package.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BigGustave;
using StbImageSharp;

namespace UnityEngine
{
    public enum FilterMode
    {
        Bilinear = 1,
    }

    public enum TextureWrapMode
    {
        Repeat,
    }

    public enum TextureFormat
    {
        RGBA32 = 4,
    }

    public class TextAsset : Object
    {
        internal byte[] _bytes = new byte[0];

        public string text => Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF');

        public override string ToString() => this.text;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;

        /// <summary>
        /// The format, mip count and linear flag are dropped, and pixels are kept as float colors,
        /// so values set here are not rounded to 8 bits per channel as they would be in a Unity
        /// RGBA32 texture.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, int mipCount, bool linear) => this.Reinitialize(width, height);

        internal void Reinitialize(int w, int h)
        {
            this.width = w;
            this.height = h;
            _pixels = Enumerable.Repeat(new Color(1, 1, 1, 1), w * h).ToArray();
        }

        /// <summary>Rows bottom first, as in Unity.</summary>
        public Color[] GetPixels() => (Color[])_pixels.Clone();

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != _pixels.Length)
            {
                throw new ArgumentException("Array size must be width*height");
            }

            Array.Copy(colors, _pixels, colors.Length);
        }

        /// <summary>
        /// Decodes PNG, JPG or BMP data (StbImageSharp) and takes its size; data that cannot be decoded returns false
        /// and leaves an 8x8 placeholder, as Unity does.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            // markNonReadable is ignored and the pixels stay readable, unlike Unity, where a
            // texture marked non-readable can no longer be read back with GetPixels.
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                this.Reinitialize(8, 8);
                return false;
            }

            this.Reinitialize(image.Width, image.Height);
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    int i = ((image.Height - 1 - y) * image.Width + x) * 4;
                    _pixels[y * image.Width + x] = new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f, image.Data[i + 2] / 255f, image.Data[i + 3] / 255f);
                }
            }

            return true;
        }

        public byte[] EncodeToPNG()
        {
            byte B(float v) => (byte)Math.Round(Mathf.Clamp01(v) * 255f);
            PngBuilder builder = PngBuilder.Create(this.width, this.height, true);
            for (int y = 0; y < this.height; y++)
            {
                for (int x = 0; x < this.width; x++)
                {
                    Color c = _pixels[y * this.width + x];
                    builder.SetPixel(new Pixel(B(c.r), B(c.g), B(c.b), B(c.a), false), x, this.height - 1 - y);
                }
            }

            return builder.Save(new PngBuilder.SaveOptions());
        }
    }

    public class Mesh : Object
    {
        private readonly List<int[]> _submeshes = new List<int[]> { new int[0] };
        private readonly List<Vector4>[] _uvs = new List<Vector4>[8];
        private Vector3[] _vertices = new Vector3[0];

        public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])value.Clone(); }
        public int vertexCount => _vertices.Length;
        public int[] triangles => _submeshes.SelectMany(s => s).ToArray();

        public int subMeshCount
        {
            get => _submeshes.Count;
            set
            {
                _submeshes.RemoveRange(Math.Min(Math.Max(0, value), _submeshes.Count), Math.Max(0, _submeshes.Count - Math.Max(0, value)));
                _submeshes.AddRange(Enumerable.Range(0, Math.Max(0, value - _submeshes.Count)).Select(_ => new int[0]));
            }
        }

        public int[] GetTriangles(int submesh) => (int[])_submeshes[submesh].Clone();

        public void SetTriangles(int[] tris, int submesh)
        {
            if (submesh < 0 || submesh >= _submeshes.Count)
            {
                Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
                return;
            }

            // Indices are not checked against vertexCount, unlike Unity, which logs an error and
            // rejects triangles that point past the vertex array.
            _submeshes[submesh] = (int[])tris.Clone();
        }

        /// <summary>Fills the list (left empty when the channel holds no uvs).</summary>
        public void GetUVs(int channel, List<Vector2> uvs) => Fill(uvs, _uvs[channel], v => new Vector2(v.x, v.y));
        public void GetUVs(int channel, List<Vector4> uvs) => Fill(uvs, _uvs[channel], v => v);
        public void SetUVs(int channel, List<Vector4> uvs) => _uvs[channel] = uvs?.ToList();

        private static void Fill<T>(List<T> target, List<Vector4> source, Func<Vector4, T> convert)
        {
            target.Clear();
            target.AddRange(source?.Select(convert) ?? Enumerable.Empty<T>());
        }

        internal void CopyFrom(Mesh m)
        {
            _vertices = (Vector3[])m._vertices.Clone();
            for (int i = 0; i < _uvs.Length; i++)
            {
                _uvs[i] = m._uvs[i]?.ToList();
            }

            _submeshes.Clear();
            _submeshes.AddRange(m._submeshes.Select(x => (int[])x.Clone()));
        }
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField]
        private Mesh m_Mesh;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
    }

    public class Renderer : Component
    {
        [SerializeField]
        private Material[] m_Materials = new Material[0];

        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])(value ?? new Material[0]).Clone(); }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField]
        private Mesh m_Mesh;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
    }

    public sealed class Camera : Behaviour
    {
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType
    {
        Direct3D11 = 2,
        OpenGLES3 = 11,
        Metal = 16,
        Vulkan = 21,
    }

    /// <summary>The project's graphics settings object (ProjectSettings/GraphicsSettings.asset).</summary>
    public sealed class GraphicsSettings : Object
    {
        [SerializeField]
        private List<Shader> m_AlwaysIncludedShaders = new List<Shader>();
    }
}
