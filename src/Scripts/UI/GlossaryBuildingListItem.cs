/*
 * Glossary row that shows a building's localized name and card, but only once the building is
 * unlocked.
 */
using TerraScape.Configs;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.UI
{
    public class GlossaryBuildingListItem : MonoBehaviour
    {
        [SerializeField]
        private TMPLocalization buildingLoca = null;

        [SerializeField]
        private BuildingCardButton buildingCard = null;

        public void SetBuilding(BuildingType buildingType, bool isUnlocked)
        {
            // Looks the building up in the global building configuration, then uses the overload
            // that takes the Building.
            Building building = Configurations._configs.buildings.GetBuildingByType(buildingType);
            SetBuilding(building, isUnlocked);
        }

        public void SetBuilding(Building building, bool isUnlocked)
        {
            // Locked buildings get no update, so the row keeps whatever the prefab or an earlier
            // call put there.
            if (isUnlocked)
            {
                buildingLoca.SetLoca(building.BuildingLoca);
                // The card shows a single copy with no legendary variant.
                buildingCard.SetDeckBuilding(new BuildingStack(building.BuildingType, LegendaryBuildingType.None, 1), null);
            }
        }
    }
}
