/*
 * A state machine for entities that switches either to a given IFSMState or to a state it picks
 * itself, and that supplies the entity's next target position and the state tied to its node
 * behaviour.
 */
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.EntitySystem
{
    public interface IFSM
    {
        void OnChangeState<T>(T newState, IEntity entity)
            where T : IFSMState;

        void OnChangeState(IEntity entity);
        Vector3 GetNextTarget(IEntity entity);
        IFSMState GetNodeBehaviorState(IEntity entity);
    }
} // namespace TerraScape.EntitySystem
