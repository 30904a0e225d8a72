/*
 * Moves a cloud holder to the centre of the generated hex map and switches cloud and cloud-shadow
 * objects on or off to match the settings. Start hooks Initialize to game initialization and
 * applies the cloud settings immediately and on every settings change; OnDestroy removes both
 * handlers. Initialize finds the grid and waits for map creation when needed.
 */
using System;
using System.Collections.Generic;
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.Map
{
    public class WeatherSystem : MonoBehaviour
    {
        [SerializeField] private List<GameObject> cloudGameObjects = new List<GameObject>();
        [SerializeField] private List<GameObject> cloudShadowGameObjects = new List<GameObject>();

        private HexGrid hexGrid;

        private float mapSizeX;
        private float mapSizeZ;

        /// <summary>
        /// The map sizes stay zero until Initialize(HexGrid) runs, so the outline draws as a point
        /// at the origin.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;
            //Draw border lines around the map in world space
            Vector3 left = new Vector3(0, 0, 0);
            Vector3 right = new Vector3(mapSizeX, 0, 0);
            Vector3 top = new Vector3(mapSizeX, 0, mapSizeZ);
            Vector3 bottom = new Vector3(0, 0, mapSizeZ);

            Gizmos.DrawLine(left, right);
            Gizmos.DrawLine(right, top);
            Gizmos.DrawLine(top, bottom);
            Gizmos.DrawLine(bottom, left);
        }

        // Start is called before the first frame update
        void Start()
        {
            Gameplay.Game.currentGame.onGameInitializationComplete += Initialize;
            UpdateClouds();
            Settings.CurrentSettings.cloudsBehaviourChangeEvent += UpdateClouds;
        }

        private void OnDestroy()
        {
            Gameplay.Game.currentGame.onGameInitializationComplete -= Initialize;
            Settings.CurrentSettings.cloudsBehaviourChangeEvent -= UpdateClouds;
        }

        public void Initialize()
        {
            // Any exception here, such as a missing "Hex Grid" object, is swallowed and the
            // transform is left as it is.
            try
            {
                if (hexGrid == null)
                {
                    hexGrid = GameObject.Find("Hex Grid").GetComponent<HexGrid>();
                }
                if (hexGrid.mapCreationCompleted)
                {
                    Initialize(hexGrid);
                }
                else
                {
                    // When the map is not yet built, centering waits until the grid reports that
                    // creation is complete.
                    hexGrid.onMapCreationCompleted += delegate { Initialize(hexGrid); };
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Initializes the weather system.
        /// </summary>
        /// <param name="hexGrid">The hex grid.</param>
        public void Initialize(HexGrid hexGrid)
        {
            //Position the cloud handler's center to be on top of the map
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            // Reads the field rather than the parameter; both callers pass the field. With 4
            // chunks in x and 3 in z, the sizes are 277.13 and 180, so the centre is at (138.56,
            // 0, 90).
            mapSizeX = this.hexGrid.chunkCountX * 4 * 8.660254f * 2f;
            mapSizeZ = this.hexGrid.chunkCountZ * 4 * 10f * 1.5f;
            Vector3 pos = new Vector3(mapSizeX / 2f, 0f, mapSizeZ / 2f);
            transform.localPosition = pos;
        }

        /// <summary>
        /// Toggles the cloud and cloud shadow GOs according to the current settings.
        /// </summary>
        public void UpdateClouds()
        {
            // Clouds and their shadows are switched by separate settings.
            bool cloudsActive = Settings.CurrentSettings.ReadCloudsToggledAsBoolean();
            foreach (GameObject cloud in cloudGameObjects)
            {
                cloud.SetActive(cloudsActive);
            }

            bool cloudShadowsActive = Settings.CurrentSettings.ReadCloudShadowsToggledAsBoolean();
            foreach (GameObject cloudShadow in cloudShadowGameObjects)
            {
                cloudShadow.SetActive(cloudShadowsActive);
            }
        }
    }
}
