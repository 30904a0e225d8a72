/*
 * One state of an entity state machine, with enter, per-frame update and exit hooks that each
 * return the entity to continue with.
 */
namespace TerraScape.EntitySystem
{
    public interface IFSMState
    {
        int GetID { get; }

        IEntity OnEnter(IEntity entity);
        IEntity OnUpdate(IEntity entity, int index);
        IEntity OnExit(IEntity entity);
    }
} // namespace TerraScape.EntitySystem
