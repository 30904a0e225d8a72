/*
 * Defines an entity in the world: its starting node, component list, config, transform, animator,
 * liveness flags and move speed, plus operations for per-frame updates, triggering animations,
 * reaching its state machine and teardown.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.EntitySystem
{
    public interface IEntity
    {
        IMetaNode InitialNode { get; set; }
        List<IEntityComponent> Components { get; set; }
        EntityConfigData EntityConfigData { get; }
        Transform Transform { get; set; }
        Animator Animator { get; set; }
        bool Alive { get; set; }
        bool Empty { get; set; }
        float MoveSpeed { get; set; }

        T GetComponent<T>()
            where T : IEntityComponent;

        IFSM GetStateMachine();
        /// <summary>
        /// Returns whether an animation was started for the given node behaviour, and
        /// animationSpeed defaults to 1 when it is left out.
        /// </summary>
        bool TryTriggerAnimation(NodeBehaviorType behaviorType, float animationSpeed = 1.0f);
        void Kill();
        void Destroy();
        /// <summary>
        /// Returns an IEntity, like the update methods of components and FSM states, so the caller
        /// goes on with whatever entity the update hands back.
        /// </summary>
        IEntity Update(int index);
        void PlayClickAction();
    }
} // namespace TerraScape.EntitySystem
