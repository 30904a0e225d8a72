/*
 * Flies one prefab instance, chosen by the active seasonal event, across the map from a random
 * edge to a different random edge, and picks a new pair each time it arrives. Initialize finds the
 * "Hex Grid" object. It either starts at once or waits for onMapCreationCompleted, after which
 * Initialize(HexGrid) unsubscribes, derives the map size from chunk counts and takes the first
 * configured entry matching the current event. Update steps the object toward endPosition every
 * frame. OnDestroy unsubscribes and destroys the spawned instance.
 */
using TerraScape.Map;
using System.Collections.Generic;
using TerraScape.Configs;
using UnityEngine;
using TerraScape.Utilities;

namespace TerraScape.SeasonalEvents
{
    public class SeasonalEventMovingObjectManager : MonoBehaviour
    {

        /// <summary>
        /// Only the first entry matching the current event type is used, because the search stops
        /// at the first match.
        /// </summary>
        [Header("This supports ONLY ONE moving object PER EVENT TYPE!")]
        [SerializeField]
        [ArrayElementTitle(new string[] { "seasonalEventType", "objectPrefab" })]
        SpecialEventMovingObject[] specialEventMovingObjects;

        HexGrid hexGrid;
        float mapSizeX;
        float mapSizeZ;

        /// <summary>
        /// Stays null when no entry matches, and MoveObject then does nothing.
        /// </summary>
        SpecialEventMovingObject? currentMovingObject = null;
        GameObject movingObject;
        Vector3 endPosition;
        int randomEndDirection;

        private void OnDestroy()
        {
            if (hexGrid != null)
            {
                hexGrid.onMapCreationCompleted -= InitilializeWithHexGrid;
            }
            if (movingObject != null)
            {
                Destroy(movingObject);
                movingObject = null;
            }
            currentMovingObject = null;
        }

        private void Update()
        {
            MoveObject();    
        }

        public void Initialize() 
        {
            // Any exception is swallowed; for example, if no "Hex Grid" object exists,
            // GetComponent on null throws, and the manager simply stays inactive.
            try
            {
                if(hexGrid == null) 
                {
                    hexGrid = GameObject.Find("Hex Grid").GetComponent<HexGrid>();
                }
                if(hexGrid != null) 
                {
                    if (hexGrid.mapCreationCompleted)
                    {
                        InitilializeWithHexGrid();
                    }
                    else
                    {
                        // Deferred start: the handler runs Initialize(HexGrid) once the map is
                        // finished.
                        hexGrid.onMapCreationCompleted += InitilializeWithHexGrid;
                    }
                }
            }
            catch (System.Exception) { }
        }

        void InitilializeWithHexGrid() 
        {
            Initialize(hexGrid);        
        }

        public void Initialize(HexGrid hexGrid)
        {
            this.hexGrid = hexGrid;
            // Unsubscribing here keeps later map-completion events from restarting the cycle;
            // removing a handler that was never added is harmless.
            this.hexGrid.onMapCreationCompleted -= InitilializeWithHexGrid;

            // For example, chunkCountX 5 gives 5*4*8.660254*2 ≈ 346.41, and chunkCountZ 4 gives
            // 4*4*10*1.5 = 240.
            mapSizeX = this.hexGrid.chunkCountX * 4 * 8.660254f * 2f;
            mapSizeZ = this.hexGrid.chunkCountZ * 4 * 10f * 1.5f;

            InitializeMovingObject();
        }

        void InitializeMovingObject() 
        {
            // Without a SeasonalEventManager the type is None, so an entry configured for None
            // would still be picked.
            SeasonalEventType currentSeasonalEvent = SeasonalEventManager.Instance != null ? 
                SeasonalEventManager.Instance.CurrentSeasonalEventType : SeasonalEventType.None;

            for(int i = 0; i < specialEventMovingObjects.Length; i++) 
            {
                if(specialEventMovingObjects[i].seasonalEventType == currentSeasonalEvent) 
                {
                    currentMovingObject = specialEventMovingObjects[i];
                    StartNewMoveCycle();
                    break;
                }
            }
        }

        /// <summary>
        /// Clearing currentMovingObject stops MoveObject; the spawned GameObject itself is neither
        /// moved nor destroyed here.
        /// </summary>
        public void ResetMovingObject() 
        {
            currentMovingObject = null;
            movingObject = null;
        }


        void MoveObject() 
        {
            if (currentMovingObject.HasValue && currentMovingObject.HasValue)
            {
                // Relies on movingObject being set whenever currentMovingObject has a value, which
                // StartNewMoveCycle ensures.
                float step = currentMovingObject.Value.movementSpeed * Time.deltaTime; 

                movingObject.transform.position = Vector3.MoveTowards(movingObject.transform.position, endPosition, step);

                // MoveTowards lands exactly on the target once within one step, so this equality
                // check fires on arrival and starts a new crossing.
                if (movingObject.transform.position == endPosition)
                {
                    DetermineRandomPositions();
                }
            }
        }

        void StartNewMoveCycle() 
        {
            if (currentMovingObject.HasValue)
            {
                if (movingObject == null)
                {
                    // Spawned as a child of this component and reused for every later crossing.
                    movingObject = Instantiate(currentMovingObject.Value.objectPrefab, transform);
                }

                DetermineRandomPositions();

            }
        }

        void DetermineRandomPositions() 
        {
            List<int> directions = new List<int>();
            directions.Add(0);
            directions.Add(1);
            directions.Add(2);
            directions.Add(3);

            // The list still holds 0 to 3 in order, so the picked index equals the direction
            // value; removing it keeps the end direction from matching the start.
            int randomStartDirection = Helper.RandomRange(0, directions.Count);
            directions.RemoveAt(randomStartDirection);

            randomEndDirection = directions[Helper.RandomRange(0, directions.Count)];

            Vector3 randomStartPosition = GetRandomPositionByDirection(randomStartDirection);
            Vector3 randomEndPosition = GetRandomPositionByDirection(randomEndDirection);

            Vector3 moveDirection = (randomEndPosition - randomStartPosition).normalized;

            // Both ends are pushed outward along the path by spawnMapOffset, so the object appears
            // and leaves outside the map. For example, a start at x=0 and an end at x=300 with
            // offset 20 give a start at x=-20 and an end at x=320.
            endPosition = randomEndPosition + moveDirection * currentMovingObject.Value.spawnMapOffset;

            movingObject.transform.position = randomStartPosition - moveDirection * currentMovingObject.Value.spawnMapOffset;
            // Faces the object along its path of travel.
            movingObject.transform.LookAt(endPosition);


        }

        Vector3 GetRandomPositionByDirection(int direction) 
        {
            Vector3 position;
            position.y = currentMovingObject.Value.moveHeight;
            position.x = 0;
            position.z = 0;

            // 0 is the edge x=mapSizeX, 1 is z=mapSizeZ, 2 is x=0 and 3 is z=0; any other value
            // leaves x and z at 0.
            switch (direction)
            {
                case 0:
                    position.x = mapSizeX;
                    position.z = Helper.RandomRange(0, mapSizeZ);
                    break;
                case 1:
                    position.x = Helper.RandomRange(0, mapSizeX);
                    position.z = mapSizeZ;
                    break;
                case 2:
                    position.x = 0;
                    position.z = Helper.RandomRange(0, mapSizeZ);
                    break;
                case 3:
                    position.x = Helper.RandomRange(0, mapSizeX);
                    position.z = 0;
                    break;

            }

            return position;
           
        }
    }
}
