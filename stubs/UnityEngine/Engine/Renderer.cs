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
        public uint renderingLayerMask { get; set; } = 1u;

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

        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            if (m_MaterialBlocks == null)
            {
                m_MaterialBlocks = new System.Collections.Generic.Dictionary<int, MaterialPropertyBlock>();
            }
            if (properties == null)
            {
                m_MaterialBlocks.Remove(materialIndex);
                return;
            }
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            block.properties.CopyFrom(properties.properties);
            m_MaterialBlocks[materialIndex] = block;
        }

        [NonSerialized] private System.Collections.Generic.Dictionary<int, MaterialPropertyBlock> m_MaterialBlocks;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[2];

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return m_Positions[index];
        }
    }

    public class TrailRenderer : Renderer
    {
        private Gradient m_Gradient = new Gradient();

        public float time { get; set; } = 5f;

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
