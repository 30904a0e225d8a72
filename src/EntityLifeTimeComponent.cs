/*
 * Advances a per-entity timer on every update and, once it reaches the lifetime while the entity
 * is still alive, marks the entity dead and sets IsDone; Initialize and OnRemove make no changes.
 */
using UnityEngine;

namespace TerraScape.EntitySystem
{
    public struct EntityLifeTimeComponent : IEntityComponent
    {
        public bool IsDone { get; private set; }
        private float timer;
        private float lifeTime;

        public EntityLifeTimeComponent(float lifeTime)
        {
            this.lifeTime = lifeTime;

            IsDone = false;
            
            timer = 0;
        }
        public IEntity Initialize(IEntity entity)
        {
            return entity;
        }

        public IEntity OnUpdate(IEntity entity, int index)
        {
            timer += Time.deltaTime;
            
            // With lifeTime 2 and frames of 0.5 s, the fourth update brings timer to 2.0 and ends
            // the entity. The Alive check means an entity already killed elsewhere is not flagged
            // done by this component.
            if (timer >= lifeTime && entity.Alive)
            {
                IsDone = true;
                entity.Alive = false;
            }
            
            return entity;
        }

        public void OnRemove(IEntity entity)
        {
        }
    }
}
