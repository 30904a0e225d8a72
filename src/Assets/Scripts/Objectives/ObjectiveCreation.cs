/*
 * Hooks run once when an objective without saved state initializes.
 */
using UnityEngine;

namespace TerraScape.Objectives
{
    public abstract class ObjectiveCreation : MonoBehaviour
    {
        public abstract void OnCreate(BaseObjective baseObjective);
    }
}
