using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Utilities
{
    /// <summary>
    /// Tints the meshes and decals of an object through material property blocks, e.g. a map marker in its player's color.
    /// </summary>
    public class ColorChanger : MonoBehaviour
    {
        [SerializeField] private List<Renderer> meshRenderers = new List<Renderer>();
        [SerializeField] private List<Renderer> decalRenderers = new List<Renderer>();
        [SerializeField] private Color meshColor = Color.white;
        [SerializeField] private Color decalColor = Color.white;
        [SerializeField] private string meshColorPropertyName = "_BaseColor";
        [SerializeField] private string decalColorPropertyName = "_BaseColor";

        public Action onColorChanged;

        public bool ChangedMeshColor { get; private set; }

        public void OverrideColors(Color meshColor, Color decalColor)
        {
            this.meshColor = meshColor;
            this.decalColor = decalColor;
            Colorize();
        }

        public void Colorize()
        {
            ApplyColor(meshRenderers, meshColorPropertyName, meshColor);
            ApplyColor(decalRenderers, decalColorPropertyName, decalColor);
            ChangedMeshColor = true;
            onColorChanged?.Invoke();
        }

        private static void ApplyColor(List<Renderer> renderers, string propertyName, Color color)
        {
            for (int i = 0; i < renderers.Count; i++)
            {
                if (renderers[i] == null)
                {
                    continue;
                }

                MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
                renderers[i].GetPropertyBlock(propertyBlock);
                propertyBlock.SetColor(propertyName, color);
                renderers[i].SetPropertyBlock(propertyBlock);
            }
        }
    }
}
