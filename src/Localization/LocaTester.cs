/*
 * Test component that fills the TMPLocalization on the same object with a loca ID and two styled
 * tags: a Multi tag built from amount and a Target tag built from the chosen building's loca. It
 * runs once after game initialization and again each time the update flag is ticked.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.Loca
{
    public class LocaTester : MonoBehaviour
    {
        public bool update;
        public string locaID = string.Empty;
        public int amount = 3;
        public BuildingType buildingType = BuildingType.Tree;

        void Start()
        {
            GameManager.onInitializationComplete += OnGameInit;
        }

        void OnGameInit(GameManager gameManager)
        {
            // Unsubscribes right away, so later initialization events do not reapply the values.
            GameManager.onInitializationComplete -= OnGameInit;

            SetValues();
        }

        void Update()
        {
            if (update)
            {
                // Cleared before applying, so one tick in the inspector gives exactly one refresh.
                update = false;
                SetValues();
            }
        }

        private void SetValues()
        {
            List<LocaTag> locaTags = new List<LocaTag>()
            {
                LocaTags.CreateLocaTagStyle(amount.ToString(), LocaTagType.Multi),
                LocaTags.CreateLocaTagStyle(Configurations._configs.buildings.GetBuildingByType(buildingType).BuildingLoca, LocaTagType.Target),
            };

            GetComponent<TMPLocalization>().SetLoca(locaID, locaTags.ToArray());
        }
    }
}
