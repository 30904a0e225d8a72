/*
 * A persistent entity whose visuals are removed by passing its game object and config data to the
 * entity manager for delayed despawn.
 */
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.EntitySystem
{
    public class PersistentBuildingEntity : PersistentEntity
    {
        public PersistentBuildingEntity(IMetaNode currentNode, EntityConfigData data, EntityManager entityManager) : base(
            currentNode, data, entityManager)
        {
        }

        protected override void DestroyVisuals()
        {
            // Without a transform there is no model to despawn.
            if (Transform != null)
            {
                EntityManager.DespawnEntityModelDelayed(Transform.gameObject, EntityConfigData);
            }
        }
    }
}
