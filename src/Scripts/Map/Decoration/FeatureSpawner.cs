using System.Collections.Generic;
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.Map.Decoration
{
    /// <summary>
    /// Places the objects of features, blockers, mountain ridges and biome props on the cells.
    /// </summary>
    public class FeatureSpawner : MonoBehaviour
    {
        public class SpawnCandidate
        {
            public Vector3 position;
            public float rotation;

            public SpawnCandidate(Vector3 position, float rotation)
            {
                this.position = position;
                this.rotation = rotation;
            }
        }

        [SerializeField] GameObject featurePrefab;
        [SerializeField] GameObject blockerPrefab;
        [SerializeField] GameObject mountainRidgePrefab;
        [SerializeField] GameObject propPrefab;

        [SerializeField] int maxPropsPerCell = 3;
        /// <summary>
        /// Props keep this distance to the center of cells that carry a feature or blocker.
        /// </summary>
        [SerializeField] float featureClearRadius = 4f;

        public GameObject SpawnFeature(HexCell cell, HexCellFeature feature, bool isBlocker, bool randomRotation)
        {
            float rotation = 0f;
            if (randomRotation)
            {
                System.Random random = GetCellRandom(cell, (int)feature);
                rotation = random.Next(0, 6) * 60f;
            }

            GameObject featureObject = Instantiate(isBlocker ? blockerPrefab : featurePrefab, cell.transform);
            featureObject.name = feature.ToString();
            featureObject.transform.localPosition = Vector3.zero;
            featureObject.transform.localRotation = Quaternion.Euler(0f, rotation, 0f);

            return featureObject;
        }

        public GameObject SpawnMountainRidge(HexCell cell, HexCell otherCell)
        {
            Vector3 offset = otherCell.Position - cell.Position;
            offset.y = 0f;

            GameObject ridge = Instantiate(mountainRidgePrefab, cell.transform);
            ridge.name = "Mountain Ridge " + cell.Coordinates.ToString2D() + " - " + otherCell.Coordinates.ToString2D();
            ridge.transform.localPosition = offset * 0.5f;
            ridge.transform.localRotation = Quaternion.LookRotation(offset);

            return ridge;
        }

        public void SpawnProps(HexCell cell, HexCellBiome biome)
        {
            if ((cell.IsGhostCell && !cell.IsHalfOrThirdCell) || cell.IsUnderwater || cell.HasBuilding)
                return;

            if (cell.propSpawnPositions.Count == 0)
                cell.InitPropSpawnPositions();

            System.Random random = GetCellRandom(cell, (int)biome);
            bool keepCenterClear = cell.CurrentFeatureType != HexCellFeature.None || cell.BlockerType != HexCellFeature.None;

            List<SpawnCandidate> candidates = GetSpawnCandidates(cell, random, keepCenterClear);
            int count = Mathf.Min(random.Next(0, maxPropsPerCell + 1), candidates.Count);

            for (int i = 0; i < count; i++)
            {
                GameObject prop = Instantiate(propPrefab, cell.transform);
                prop.name = biome.ToString() + " Prop " + i.ToString();
                prop.transform.localPosition = candidates[i].position;
                prop.transform.localRotation = Quaternion.Euler(0f, candidates[i].rotation, 0f);
    
                cell.AddProp(prop);
            }
        }

        /// <summary>
        /// Returns the free prop positions of the cell in a random order.
        /// </summary>
        public List<SpawnCandidate> GetSpawnCandidates(HexCell cell, System.Random random, bool keepCenterClear)
        {
            List<SpawnCandidate> candidates = new List<SpawnCandidate>();

            for (int i = 0; i < cell.propSpawnPositions.Count; i++)
            {
                Vector3 position = cell.propSpawnPositions[i];
                if (keepCenterClear && position.magnitude < featureClearRadius)
                    continue;

                candidates.Add(new SpawnCandidate(position, (float)random.NextDouble() * 360f));
            }

            for (int i = candidates.Count - 1; i > 0; i--)
            {
                int j = random.Next(0, i + 1);
                SpawnCandidate temp = candidates[i];
                candidates[i] = candidates[j];
                candidates[j] = temp;
            }

            return candidates;
        }

        static System.Random GetCellRandom(HexCell cell, int salt)
        {
            unchecked
            {
                int seed = cell.Coordinates.GetHashCode() * 31 + salt;
                return new System.Random(seed);
            }
        }
    }
}
