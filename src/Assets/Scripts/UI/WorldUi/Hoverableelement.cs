/*
 * Kinds of influence source: building, feature, biome, merged building or deck building.
 */
using MyBox;
using TerraScape.EntitySystem;
using TerraScape.Map;
using TerraScape.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public enum InfluenceType
    {
        Building,
        Feature,
        Biome,
        MergedBuilding,
        DeckBuilding,
    }
} // namespace TerraScape.UI
