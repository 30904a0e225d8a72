// Stand-in for UnityEngine's Renderer family and LOD groups (Unity engine): materials and settings kept, nothing drawn.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material[] m_Materials = new Material[0];
        [NonSerialized] private bool[] m_Instanced = new bool[0];
        [NonSerialized] private MaterialPropertyBlock m_Block;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isVisible
        {
            get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public uint renderingLayerMask { get; set; } = 1u;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Bounds bounds
        {
            get { return new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero); }
        }

        private Material[] Slots
        {
            get { return m_Materials ?? (m_Materials = new Material[0]); }
        }

        public Material sharedMaterial
        {
            get { return Slots.Length > 0 ? Slots[0] : null; }
            set
            {
                if (Slots.Length == 0)
                {
                    sharedMaterials = new[] { value };
                }
                else
                {
                    m_Materials[0] = value;
                    m_Instanced[0] = false;
                }
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])Slots.Clone(); }
            set
            {
                m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
                m_Instanced = new bool[m_Materials.Length];
            }
        }

        public Material material
        {
            get
            {
                if (Slots.Length == 0)
                {
                    sharedMaterials = new[] { new Material((Shader)null) };
                }
                return InstanceAt(0);
            }
            set
            {
                sharedMaterial = value;
                m_Instanced[0] = true;
            }
        }

        public Material[] materials
        {
            get
            {
                Material[] result = new Material[Slots.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = InstanceAt(i);
                }
                return result;
            }
            set
            {
                sharedMaterials = value;
                for (int i = 0; i < m_Instanced.Length; i++)
                {
                    m_Instanced[i] = true;
                }
            }
        }

        private Material InstanceAt(int index)
        {
            if (m_Instanced == null || m_Instanced.Length != m_Materials.Length)
            {
                m_Instanced = new bool[m_Materials.Length];
            }
            if (!m_Instanced[index] && m_Materials[index] != null)
            {
                Material copy = new Material(m_Materials[index]);
                copy.name = m_Materials[index].name + " (Instance)";
                m_Materials[index] = copy;
            }
            m_Instanced[index] = true;
            return m_Materials[index];
        }

        public bool HasPropertyBlock()
        {
            return m_Block != null && !m_Block.isEmpty;
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (m_Block != null)
            {
                properties.properties.CopyFrom(m_Block.properties);
            }
            else
            {
                properties.Clear();
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                m_Block = null;
                return;
            }
            m_Block = new MaterialPropertyBlock();
            m_Block.properties.CopyFrom(properties.properties);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[2];

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
        }

        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return m_Positions[index];
        }

        public void SetPositions(Vector3[] positions)
        {
            m_Positions = (Vector3[])positions.Clone();
        }
    }

    public class TrailRenderer : Renderer
    {
        private Gradient m_Gradient = new Gradient();

        public float time { get; set; } = 5f;
        public bool emitting { get; set; } = true;

        public Gradient colorGradient
        {
            get
            {
                Gradient copy = new Gradient();
                copy.SetKeys(m_Gradient.colorKeys, m_Gradient.alphaKeys);
                copy.mode = m_Gradient.mode;
                return copy;
            }
            set
            {
                m_Gradient = new Gradient();
                if (value != null)
                {
                    m_Gradient.SetKeys(value.colorKeys, value.alphaKeys);
                    m_Gradient.mode = value.mode;
                }
            }
        }

        public void Clear()
        {
        }
    }

    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public float fadeTransitionWidth;
        public Renderer[] renderers;

        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
            fadeTransitionWidth = 0f;
        }
    }

    public class LODGroup : Component
    {
        private LOD[] m_Lods = new LOD[0];

        public bool enabled { get; set; } = true;
        public int lodCount { get { return m_Lods.Length; } }

        public LOD[] GetLODs()
        {
            return (LOD[])m_Lods.Clone();
        }

        public void SetLODs(LOD[] lods)
        {
            m_Lods = lods != null ? (LOD[])lods.Clone() : new LOD[0];
        }

        public void RecalculateBounds()
        {
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }
}
