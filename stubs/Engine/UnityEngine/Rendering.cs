// Stand-in for Unity's rendering objects (Mesh, MeshFilter, Renderer, Material, MaterialPropertyBlock, Shader, Texture2D, Sprite, Font, Camera, TextAsset): data only, nothing is drawn.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        [SerializeField] Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] Bounds m_Bounds;

        /// <summary>A copy, as in Unity; setting the vertices recalculates the bounds.</summary>
        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = default; return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices)
                b.Encapsulate(v);
            m_Bounds = b;
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        bool m_OwnMesh;

        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; m_OwnMesh = false; } }

        /// <summary>This filter's own copy of the shared mesh, made on first use.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh != null && !m_OwnMesh)
                {
                    m_Mesh = Instantiate(m_Mesh);
                    m_OwnMesh = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_OwnMesh = true; }
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        MaterialPropertyBlock m_Block;
        bool m_OwnMaterial;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>There are no cameras here: a renderer is visible while enabled on an active object.</summary>
        public bool isVisible => m_Enabled && gameObject.activeInHierarchy;

        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set { m_Materials = (Material[])value.Clone(); m_OwnMaterial = false; } }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
                m_OwnMaterial = false;
            }
        }

        /// <summary>This renderer's own copy of its first material, made on first use.</summary>
        public Material material
        {
            get
            {
                Material shared = sharedMaterial;
                if (shared != null && !m_OwnMaterial)
                {
                    sharedMaterial = new Material(shared) { name = shared.name + " (Instance)" };
                    m_OwnMaterial = true;
                }
                return sharedMaterial;
            }
            set => sharedMaterial = value;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) =>
            m_Block = properties == null ? null : new MaterialPropertyBlock(properties.m_Values);

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (m_Block != null)
                foreach (var pair in m_Block.m_Values)
                    dest.m_Values[pair.Key] = pair.Value;
        }
    }

    public class MeshRenderer : Renderer { }

    /// <summary>Named float and vector values: what Material and MaterialPropertyBlock hold.</summary>
    internal static class PropertyValues
    {
        internal static float Float(Dictionary<string, object> values, string name) =>
            values.TryGetValue(name, out var v) ? v is float f ? f : v is Vector4 x ? x.x : 0 : 0;

        internal static Vector4 Vector(Dictionary<string, object> values, string name) =>
            values.TryGetValue(name, out var v) ? v is Vector4 x ? x : v is float f ? new Vector4(f, f, f, f) : default : default;
    }

    public sealed class Shader : Object
    {
        /// <summary>Shaders are names here: Find gives a shader of that name.</summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    /// <summary>A material without a shader program: HasProperty is true for each property that was set.</summary>
    public class Material : Object
    {
        internal readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        internal Material() { }
        public Material(Shader shader) { }

        public Material(Material source)
        {
            name = source.name;
            foreach (var pair in source.m_Values)
                m_Values[pair.Key] = pair.Value;
        }

        internal override Object CloneAsset() => new Material(this);

        public bool HasProperty(string name) => m_Values.ContainsKey(name);
        public float GetFloat(string name) => PropertyValues.Float(m_Values, name);
        public int GetInt(string name) => (int)GetFloat(name);
        public Vector4 GetVector(string name) => PropertyValues.Vector(m_Values, name);
        public Color GetColor(string name) => GetVector(name);
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetInt(string name, int value) => m_Values[name] = (float)value;
        public void SetVector(string name, Vector4 value) => m_Values[name] = value;
        public void SetColor(string name, Color value) => m_Values[name] = (Vector4)value;
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> m_Values;

        public MaterialPropertyBlock() { m_Values = new Dictionary<string, object>(); }
        internal MaterialPropertyBlock(Dictionary<string, object> values) { m_Values = new Dictionary<string, object>(values); }

        public void Clear() => m_Values.Clear();
        public float GetFloat(string name) => PropertyValues.Float(m_Values, name);
        public int GetInt(string name) => (int)GetFloat(name);
        public Vector4 GetVector(string name) => PropertyValues.Vector(m_Values, name);
        public Color GetColor(string name) => GetVector(name);
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetInt(string name, int value) => m_Values[name] = (float)value;
        public void SetVector(string name, Vector4 value) => m_Values[name] = value;
        public void SetColor(string name, Color value) => m_Values[name] = (Vector4)value;
    }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width, m_Height;

        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    /// <summary>A texture of a size; pixels are not decoded.</summary>
    public sealed class Texture2D : Texture
    {
        internal Texture2D() { }

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        /// <summary>Takes the width and height from a PNG's header; other data leaves the texture as it was and gives false.</summary>
        public bool LoadImage(byte[] data)
        {
            var size = PngSize(data);
            if (size == null) return false;
            (m_Width, m_Height) = size.Value;
            return true;
        }

        internal static (int, int)? PngSize(byte[] data)
        {
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(signature) || Encoding.ASCII.GetString(data, 12, 4) != "IHDR")
                return null;
            return (BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20)));
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public sealed class Camera : Behaviour { }

    public class TextAsset : Object
    {
        [SerializeField] string m_Text = "";

        public TextAsset() { }
        public TextAsset(string text) { m_Text = text; }

        public string text => m_Text;
        public byte[] bytes => Encoding.UTF8.GetBytes(m_Text);
    }
}

namespace UnityEngine.Rendering
{
    public enum CompareFunction { Disabled, Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
}
