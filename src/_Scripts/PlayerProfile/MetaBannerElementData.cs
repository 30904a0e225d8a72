/*
 * Serializable value that holds one banner element's category, ID and color, exposed through
 * properties over serialized fields.
 */
using System;
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.PlayerProfile
{
    [Serializable]
    public class MetaBannerElementData
    {
        /// <summary>
        /// Type has no setter, so it is fixed at construction; the parameterless constructor leaves
        /// it at the enum's default.
        /// </summary>
        public PlayerConfig.PlayerBannerCategoryType Type => type;

        public string ID { get => id; set => id = value; }

        public Color Color { get => color; set => color = value; }

        [SerializeField]
        private string id = string.Empty;
        [SerializeField]
        private PlayerConfig.PlayerBannerCategoryType type;
        [SerializeField]
        private Color color;

        public MetaBannerElementData()
        {
        }

        public MetaBannerElementData(PlayerConfig.PlayerBannerCategoryType type, string id, Color color)
        {
            this.type = type;
            this.ID = id;
            this.Color = color;
        }

        public override string ToString()
        {
            // Joins ID, Color and Type, separated by single spaces.
            return this.ID + " " + this.Color.ToString() + " " + this.Type.ToString();
        }
    }
}
