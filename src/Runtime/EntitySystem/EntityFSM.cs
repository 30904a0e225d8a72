/*
 * Holds one entity's node, config, spawned model and components, and runs those components each
 * frame. Update passes the entity through every component in order, and each component receives
 * what the previous one returned. Kill and Destroy both mark the entity dead and call OnRemove on
 * each component. They differ only in how the model is removed.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.EntitySystem
{
    public struct EntityFSM : IEntity
    {
        public IMetaNode InitialNode { get; set; }

        public IMetaNode SpawnNode { get; private set; }

        public List<IEntityComponent> Components { get; set; }

        public EntityConfigData EntityConfigData { get; private set; }

        public Transform Transform { get; set; }

        public Animator Animator { get; set; }

        public float MoveSpeed { get; set; }

        public bool Alive { get; set; }

        public bool Empty { get; set; }

        /// <summary>
        /// Spawns the model at the node through EntityManager. Animator is null when no child has
        /// one, which TryTriggerAnimation handles. The list starts with only the given state
        /// machine.
        /// </summary>
        public EntityFSM(IMetaNode node, EntityConfigData entityConfig, IEntityComponent stateMachine)
        {
            Empty = false;
            InitialNode = node;
            SpawnNode = node;
            EntityConfigData = entityConfig;
            Transform = EntityManager.SpawnEntityModel(entityConfig, InitialNode);
            Animator = Transform.GetComponentInChildren<Animator>();
            MoveSpeed = EntityConfigData.MoveSpeed;
            Alive = true;
            Components = new() { stateMachine };
        }


        /// <summary>
        /// Hands the model back to EntityManager.DespawnEntityModel, whereas Destroy removes the
        /// GameObject with Object.Destroy.
        /// </summary>
        public void Kill()
        {
            Alive = false;
            StopComponents();
            DestroyVisuals();
        }

        public void Destroy()
        {
            Alive = false;
            StopComponents();

            if (Transform != null)
            {
                Object.Destroy(Transform.gameObject);
            }
        }

        /// <summary>
        /// Null slots are skipped. Passing `this` boxes a copy, so changes that components make to
        /// it do not reach this struct.
        /// </summary>
        private void StopComponents()
        {
            for (int i = 0; i < Components.Count; i++)
            {
                if (Components[i] != null)
                {
                    Components[i].OnRemove(this);
                }
            }
        }

        private void DestroyVisuals()
        {
            if (Transform != null)
            {
                EntityManager.DespawnEntityModel(Transform.gameObject, EntityConfigData);
            }
        }

        /// <summary>
        /// Returns the first component assignable to T, or default(T) when none match. For a struct
        /// T the result is an unboxed copy.
        /// </summary>
        public T GetComponent<T>() where T : IEntityComponent
        {
            for (int i = 0; i < Components.Count; i++)
            {
                if (Components[i] is T)
                {
                    return (T)Components[i];
                }
            }
            return default;
        }

        public IFSM GetStateMachine()
        {
            for (int i = 0; i < Components.Count; i++)
            {
                if (Components[i] is IFSM)
                {
                    return (IFSM)Components[i];
                }
            }

            return null;
        }

        public bool TryTriggerAnimation(NodeBehaviorType behaviorType, float animationSpeed = 1f)
        {
            var animationData = EntityConfigData.GetEntityAnimationData(behaviorType);
            if (animationData != null && Animator != null)
            {
                // Only animator layer 0 is checked. If that layer is already in the behaviour's
                // state, nothing fires and false is returned.
                var isPlaying = Animator.GetCurrentAnimatorStateInfo(0).IsName(animationData.StateName);
                if (!isPlaying)
                {
                    Animator.SetFloat(EntityConfigData.AnimationSpeedTrigger, animationSpeed);
                    Animator.SetTrigger(animationData.Trigger);
                    return true;
                }
            }

            return false;
        }

        public IEntity Update( int index)
        {
            IEntity entity = this;
            for (int i = 0; i < Components.Count; i++)
            {
                entity = Components[i].OnUpdate(entity, index);
            }
            // Copies the result back, since `entity` is a boxed copy of this struct. The cast
            // throws InvalidCastException if a component returns another IEntity type.
            this = (EntityFSM)entity;

            return entity;
        }

        public void PlayClickAction()
        {
            EntityConfigData.PlayClickAction(Transform.position);
        }
    }
}
