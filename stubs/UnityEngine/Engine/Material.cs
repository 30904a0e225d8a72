// Stand-in for UnityEngine's Shader, Material and MaterialPropertyBlock (Unity engine): shader property values kept by id.
using System;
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

        internal bool IsEmpty
        {
            get { return floats.Count == 0 && ints.Count == 0 && vectors.Count == 0 && textures.Count == 0; }
        }

        internal bool Has(int id)
        {
            return floats.ContainsKey(id) || ints.ContainsKey(id) || vectors.ContainsKey(id) || textures.ContainsKey(id);
        }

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
        private static readonly int MainTexId = Shader.PropertyToID("_MainTex");

        private ShaderProperties m_Properties;
        private HashSet<string> m_KeywordSet;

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
            m_Keywords.UnionWith(source.m_Keywords);
        }

        internal ShaderProperties properties
        {
            get { return m_Properties ?? (m_Properties = new ShaderProperties()); }
        }

        private HashSet<string> m_Keywords
        {
            get { return m_KeywordSet ?? (m_KeywordSet = new HashSet<string>()); }
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; }

        public Color color
        {
            get { return GetColor(ColorId); }
            set { SetColor(ColorId, value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture(MainTexId); }
            set { SetTexture(MainTexId, value); }
        }

        public bool HasProperty(string name) { return properties.Has(Shader.PropertyToID(name)); }
        public bool HasProperty(int nameID) { return properties.Has(nameID); }

        public void SetFloat(string name, float value) { properties.floats[Shader.PropertyToID(name)] = value; }
        public void SetFloat(int nameID, float value) { properties.floats[nameID] = value; }
        public float GetFloat(string name) { return properties.GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return properties.GetFloat(nameID); }

        public void SetInt(string name, int value) { properties.ints[Shader.PropertyToID(name)] = value; }
        public void SetInt(int nameID, int value) { properties.ints[nameID] = value; }
        public int GetInt(string name) { return properties.GetInt(Shader.PropertyToID(name)); }
        public int GetInt(int nameID) { return properties.GetInt(nameID); }

        public void SetColor(string name, Color value) { properties.vectors[Shader.PropertyToID(name)] = value; }
        public void SetColor(int nameID, Color value) { properties.vectors[nameID] = value; }
        public Color GetColor(string name) { return properties.GetVector(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return properties.GetVector(nameID); }

        public void SetVector(string name, Vector4 value) { properties.vectors[Shader.PropertyToID(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { properties.vectors[nameID] = value; }
        public Vector4 GetVector(string name) { return properties.GetVector(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int nameID) { return properties.GetVector(nameID); }

        public void SetTexture(string name, Texture value) { properties.textures[Shader.PropertyToID(name)] = value; }
        public void SetTexture(int nameID, Texture value) { properties.textures[nameID] = value; }
        public Texture GetTexture(string name) { return properties.GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return properties.GetTexture(nameID); }

        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            properties.CopyFrom(mat.properties);
        }
    }

    public sealed class MaterialPropertyBlock
    {
        private ShaderProperties m_Properties;

        internal ShaderProperties properties
        {
            get { return m_Properties ?? (m_Properties = new ShaderProperties()); }
        }

        public bool isEmpty { get { return properties.IsEmpty; } }

        public void Clear() { properties.Clear(); }

        public bool HasProperty(string name) { return properties.Has(Shader.PropertyToID(name)); }
        public bool HasProperty(int nameID) { return properties.Has(nameID); }

        public void SetFloat(string name, float value) { properties.floats[Shader.PropertyToID(name)] = value; }
        public void SetFloat(int nameID, float value) { properties.floats[nameID] = value; }
        public float GetFloat(string name) { return properties.GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return properties.GetFloat(nameID); }

        public void SetInt(string name, int value) { properties.ints[Shader.PropertyToID(name)] = value; }
        public void SetInt(int nameID, int value) { properties.ints[nameID] = value; }
        public int GetInt(string name) { return properties.GetInt(Shader.PropertyToID(name)); }
        public int GetInt(int nameID) { return properties.GetInt(nameID); }

        public void SetColor(string name, Color value) { properties.vectors[Shader.PropertyToID(name)] = value; }
        public void SetColor(int nameID, Color value) { properties.vectors[nameID] = value; }
        public Color GetColor(string name) { return properties.GetVector(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return properties.GetVector(nameID); }

        public void SetVector(string name, Vector4 value) { properties.vectors[Shader.PropertyToID(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { properties.vectors[nameID] = value; }
        public Vector4 GetVector(string name) { return properties.GetVector(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int nameID) { return properties.GetVector(nameID); }

        public void SetTexture(string name, Texture value) { properties.textures[Shader.PropertyToID(name)] = value; }
        public void SetTexture(int nameID, Texture value) { properties.textures[nameID] = value; }
        public Texture GetTexture(string name) { return properties.GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return properties.GetTexture(nameID); }
    }
}
