/*
 * Base for components whose CanCreate decides whether an objective may be created.
 */
using TerraScape.GameEvents;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.Objectives
{
    public abstract class ObjectiveCondition : MonoBehaviour, ICanCreateGameEvent
    {
        public abstract bool CanCreate();
    }
}
