/*
 * Exposes Unity inspector toggles for displaying hexagon geometry (the center, inner and outer
 * hexagons, those of outer cells, and the inner perturbation area), plus start-up switches for the
 * GameObject and its gizmos.
 */
using Con = TerraScape.Configs.Configurations;
using Helper = TerraScape.Utilities.Helper;
using HexMetrics = TerraScape.Configs.HexMetrics;
using TerraScape.Configs;
using TerraScape.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Map
{
    public class HexagonViewer : MonoBehaviour
    {
        [SerializeField] private bool disableGameobjectOnStart;
        [SerializeField] private bool showCenter;
        [SerializeField] private bool showInnerHexagon;
        [SerializeField] private bool showOuterHexagon;
        [SerializeField] private bool showInnerHexagonOfOuterCells;
        [SerializeField] private bool showOuterHexagonOfOuterCell;
        [SerializeField] private bool showInnerPerturbationArea;

        private List<Vector2Int> neighbors;

        /// <summary>
        /// Defaults to true, while every other toggle here defaults to false until set in the
        /// inspector.
        /// </summary>
        [SerializeField] private bool disableGizmosOnStart = true;
    }
}
