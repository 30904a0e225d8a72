using System;
using System.Collections.Generic;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class ExtraCard
    {
        public ExtraCardType CardType;
        public ExtraCardCategory ExtraCategory;
        public string CardName;
        public string CardLoca;
        public string CardTooltip;
        public Sprite Image;
        public Sprite NoticeImage;
        public int Points;
        public int RecyclePoints;
        public int ExtraValue;
        public int PickAfterCards;
        public GroundType GroundType;
        public bool Buildable = true;
        public bool Selectable = true;
        public bool AvailableInSandbox = true;
        public AudioClip BuildSfx;
        public float BuildSfxVolumeScale = 1f;
        public BuildingType BuildingType;
        public LegendaryBuildingType LegendaryBuildingType;
        public HexCellFeature SpawnFeature;
        public bool ChangeMapBiomeOnPreview;
        public HexCellBiome ChangedMapBiome;
        public bool UseCustomColor;
        public Color CustomColor = Color.white;
        public GameObject Prefab;
        public GameObject PreviewPrefab;
        public BuildingType BuildingDependency;
        public List<DeckType> DeckDependenciesAnd = new List<DeckType>();
        public List<DeckType> DeckDependenciesOr = new List<DeckType>();
        public bool IsUnlockable;
        public string UnlockID;

        public string ToConsoleString(int indentation = 0)
        {
            return Helper.GetIndentationStr(indentation) + CardName + " (Type: " + CardType + ", Category: " + ExtraCategory + ", Points: " + Points + ")";
        }

        public bool IsBuildingExtra => ExtraCategory.IsBuildingExtra();
        public bool HasBuildingDependency => BuildingDependency != BuildingType.None;
        public bool HasDeckDependencyAnd => DeckDependenciesAnd != null && DeckDependenciesAnd.Count > 0;
        public bool HasDeckDependencyOr => DeckDependenciesOr != null && DeckDependenciesOr.Count > 0;
    }
}
