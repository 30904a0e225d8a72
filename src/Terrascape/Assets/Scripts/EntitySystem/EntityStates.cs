/*
 * Runs entity behaviour as a set of finite state machine states that the entity's state machine
 * enters, updates with a slot index and exits. SetInitialPositionState places the entity at a
 * target and switches to MoveEntityToNextTarget. That state moves the entity either on the main
 * thread or through EntityManager's job data, and on arrival hands control back to the state
 * machine to pick the next state. AnimateEntityState plays an animation for its configured
 * duration and then returns to moving, while KillEntityState kills the entity. Each state keeps
 * its working values in its own fields, set in OnEnter.
 */
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.EntitySystem
{
    public struct KillEntityState : IFSMState
    {
        /// <summary>
        /// Each state here has its own static ID (0 to 3), which GetID returns for any instance.
        /// </summary>
        public static readonly int ID = 1;
        public int GetID => ID;

        public IEntity OnEnter(IEntity entity)
        {
            return entity;
        }

        public IEntity OnExit(IEntity entity)
        {
            return entity;
        }

        public IEntity OnUpdate(IEntity entity, int index)
        {
            // The Alive check means repeated updates while this state stays active call Kill only
            // once.
            if (entity.Alive)
            {
                entity.Kill();
            }

            return entity;
        }
    }

    public struct MoveEntityToNextTarget : IFSMState
    {
        public static readonly int ID = 2;
        public int GetID => ID;

        private Vector3 target;
        private float moveSpeed;
        private float rotationSpeed;
        public Vector3 Target => target;
        public float MoveSpeed => moveSpeed;
        public float RotationSpeed => rotationSpeed;
        /// <summary>
        /// The value -1 in LastIndex means no job data has been submitted yet, and -1 in Distance
        /// means no distance has been measured yet.
        /// </summary>
        private int LastIndex { get; set; }
        public float Distance { get; set; }

        public IEntity OnEnter(IEntity entity)
        {
            // The target is fetched once on entry, so each move state heads to one target.
            target = entity.GetStateMachine().GetNextTarget(entity);
            moveSpeed = entity.MoveSpeed;
            rotationSpeed = entity.EntityConfigData.RotationSpeed;
            LastIndex = -1;
            Distance = -1;
            entity.TryTriggerAnimation(NodeBehaviorType.Move, moveSpeed);

            return entity;
        }

        public IEntity OnUpdate(IEntity entity, int index)
        {
            if (!EntityManager.Multithreading)
            {
                //A non muiltithreading--------------------+
                Vector3 dir = target - entity.Transform.position;
                // MoveTowards never overshoots the target; with moveSpeed 2 and deltaTime 0.02,
                // each step is at most 0.04 units.
                entity.Transform.position = Vector3.MoveTowards(entity.Transform.position, target, moveSpeed * Time.deltaTime);
                Quaternion lookrotation = Quaternion.LookRotation(dir);
                Vector3 rot = Quaternion.Lerp(entity.Transform.rotation, lookrotation, rotationSpeed * Time.deltaTime).eulerAngles;
                // Only the yaw of the interpolated rotation is kept, so the entity stays upright.
                entity.Transform.rotation = Quaternion.Euler(0, rot.y, 0);
                Distance = Vector3.Distance(entity.Transform.position, target); 
            }
            else
            {
                //A Multithreading-------------------------+
                if (LastIndex != -1 && EntityManager.TryGetEntityJobMoverResult(LastIndex, out EntityManager.MoveResult result))
                {
                    entity.Transform.position = result.position;
                    entity.Transform.rotation = result.rotation;
                    Distance = result.distance;
                }

                EntityManager.EntityJobMoverData data = new EntityManager.EntityJobMoverData()
                {
                    moveSpeed = moveSpeed,
                    position = entity.Transform.position,
                    rotation = entity.Transform.rotation,
                    rotationSpeed = rotationSpeed,
                    target = target
                };

                // The index is stored so that the next update reads its result back from the same
                // slot.
                LastIndex = index;
                EntityManager.SetEntityMoveData(data, index);
            }

            // The -1 guard blocks a state change before any distance exists, as on the first
            // multithreaded update; 0.02 is the arrival radius.
            if(Distance > -1 && Distance < 0.02f)
            {
                entity.GetStateMachine().OnChangeState(entity);
            }

            return entity;
        }

        public IEntity OnExit(IEntity entity)
        {
            return entity;
        }
    }

    public struct AnimateEntityState : IFSMState
    {
        public static readonly int ID = 3;
        public int GetID => ID;

        private float duration;
        private float timer;
        private NodeBehaviorType behaviorType;
        private string trigger;

        public AnimateEntityState(NodeBehaviorType behaviorType)
        {
            this.duration = 0f;
            this.timer = 0;
            this.behaviorType = behaviorType;
            this.trigger = string.Empty;
        }

        public IEntity OnEnter(IEntity entity)
        {
            EntityAnimationData entityAnimationData = entity.EntityConfigData.GetEntityAnimationData(behaviorType);
            // If there is no animation data, the duration is 0, so the first update switches
            // straight back to moving.
            duration = entityAnimationData?.Duration ?? 0f;
            trigger = entityAnimationData?.Trigger ?? string.Empty;
            entity.TryTriggerAnimation(behaviorType, 1f);

            return entity;
        }

        public IEntity OnUpdate(IEntity entity, int index)
        {
            // The timer accumulates frame time; with a duration of 1.5 and a deltaTime of 0.02,
            // the switch happens on the 75th update.
            timer += Time.deltaTime;

            if (timer >= duration)
            {
                entity.GetStateMachine().OnChangeState<MoveEntityToNextTarget>(new MoveEntityToNextTarget(), entity);
            }

            return entity;
        }

        public IEntity OnExit(IEntity entity)
        {
            return entity;
        }
    }

    public struct SetInitialPositionState : IFSMState
    {
        public static readonly int ID = 0;
        public int GetID => ID;

        public IEntity OnEnter(IEntity entity)
        {
            return entity;
        }

        public IEntity OnExit(IEntity entity)
        {
            return entity;
        }

        public IEntity OnUpdate(IEntity entity, int index)
        {
            IFSM fSM = entity.GetStateMachine();

            // The entity snaps to this target, and the move state's OnEnter then asks the state
            // machine for a target again.
            entity.Transform.position = fSM.GetNextTarget(entity);
            fSM.OnChangeState<MoveEntityToNextTarget>(new MoveEntityToNextTarget(), entity);

            return entity;
        }
    }
}
