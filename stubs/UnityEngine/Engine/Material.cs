// Stand-in for UnityEngine's Shader, Material and MaterialPropertyBlock (Unity engine): shader property values kept by id.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        public static int PropertyToID(string name)
        {
            lock (s_PropertyIds)
            {
                int id;
                if (!s_PropertyIds.TryGetValue(name ?? string.Empty, out id))
                {
                    id = s_PropertyIds.Count + 1;
                    s_PropertyIds[name ?? string.Empty] = id;
                }
                return id;
            }
        }

        public static Shader Find(string name)
        {
            lock (s_Shaders)
            {
                Shader shader;
                if (!s_Shaders.TryGetValue(name ?? string.Empty, out shader))
                {
                    shader = new Shader();
                    shader.name = name;
                    s_Shaders[name ?? string.Empty] = shader;
                }
                return shader;
            }
        }
    }

    internal sealed class ShaderProperties
    {
        internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        internal readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        internal readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        internal readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();

        internal void Clear()
        {
            floats.Clear();
            ints.Clear();
            vectors.Clear();
            textures.Clear();
        }

        internal void CopyFrom(ShaderProperties other)
        {
            Clear();
            foreach (KeyValuePair<int, float> p in other.floats) { floats[p.Key] = p.Value; }
            foreach (KeyValuePair<int, int> p in other.ints) { ints[p.Key] = p.Value; }
            foreach (KeyValuePair<int, Vector4> p in other.vectors) { vectors[p.Key] = p.Value; }
            foreach (KeyValuePair<int, Texture> p in other.textures) { textures[p.Key] = p.Value; }
        }

        internal float GetFloat(int id)
        {
            float f;
            if (floats.TryGetValue(id, out f))
            {
                return f;
            }
            int i;
            return ints.TryGetValue(id, out i) ? i : 0f;
        }

        internal int GetInt(int id)
        {
            int i;
            if (ints.TryGetValue(id, out i))
            {
                return i;
            }
            float f;
            return floats.TryGetValue(id, out f) ? (int)f : 0;
        }

        internal Vector4 GetVector(int id)
        {
            Vector4 v;
            return vectors.TryGetValue(id, out v) ? v : Vector4.zero;
        }

        internal Texture GetTexture(int id)
        {
            Texture t;
            return textures.TryGetValue(id, out t) ? t : null;
        }
    }

    public class Material : Object
    {
        private static readonly int ColorId = Shader.PropertyToID("_Color");

        private ShaderProperties m_Properties;

        internal Material()
        {
            properties.vectors[ColorId] = (Vector4)Color.white;
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            properties.vectors[ColorId] = (Vector4)Color.white;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            properties.CopyFrom(source.properties);
        }

        internal ShaderProperties properties
        {
            get { return m_Properties ?? (m_Properties = new ShaderProperties()); }
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; }

        public Color color
        {
            get { return properties.GetVector(ColorId); }
            set { properties.vectors[ColorId] = value; }
        }

        public void SetFloat(string name, float value) { properties.floats[Shader.PropertyToID(name)] = value; }
        public float GetFloat(string name) { return properties.GetFloat(Shader.PropertyToID(name)); }
        public void SetInt(string name, int value) { properties.ints[Shader.PropertyToID(name)] = value; }
        public int GetInt(string name) { return properties.GetInt(Shader.PropertyToID(name)); }
        public void SetColor(string name, Color value) { properties.vectors[Shader.PropertyToID(name)] = value; }
        public Color GetColor(string name) { return properties.GetVector(Shader.PropertyToID(name)); }
        public void SetTexture(string name, Texture value) { properties.textures[Shader.PropertyToID(name)] = value; }
        public Texture GetTexture(string name) { return properties.GetTexture(Shader.PropertyToID(name)); }
    }

    public sealed class MaterialPropertyBlock
    {
        private ShaderProperties m_Properties;

        internal ShaderProperties properties
        {
            get { return m_Properties ?? (m_Properties = new ShaderProperties()); }
        }

        public void Clear() { properties.Clear(); }
        public void SetFloat(string name, float value) { properties.floats[Shader.PropertyToID(name)] = value; }
        public float GetFloat(string name) { return properties.GetFloat(Shader.PropertyToID(name)); }
        public void SetColor(string name, Color value) { properties.vectors[Shader.PropertyToID(name)] = value; }
        public Color GetColor(string name) { return properties.GetVector(Shader.PropertyToID(name)); }
        public void SetTexture(string name, Texture value) { properties.textures[Shader.PropertyToID(name)] = value; }
        public Texture GetTexture(string name) { return properties.GetTexture(Shader.PropertyToID(name)); }
    }
}
