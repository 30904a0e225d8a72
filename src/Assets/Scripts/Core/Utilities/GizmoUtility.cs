/*
 * Declares a MonoBehaviour component with no fields or methods, so attaching it to a GameObject
 * adds no behavior.
 */
using Con = TerraScape.Configs.Configurations;
using Helper = TerraScape.Utilities.Helper;
using HexMetrics = TerraScape.Configs.HexMetrics;
using TerraScape.Configs;
using TerraScape.Utilities;
using UnityEngine;
using DG.Tweening;

namespace TerraScape.Map
{
    public class GizmoUtility : MonoBehaviour
    {
    }
}
