using UnityEngine;

namespace TerraScape.EntitySystem
{
    /// <summary>
    /// Interface for an Entity Component. The component will be updated by the entity every frame & provide its own updates to the entity.
    /// </summary>
    public interface IEntityComponent
    {
        bool IsDone { get; }

        IEntity Initialize(IEntity entity);
        IEntity OnUpdate(IEntity entity, int index);
        void OnRemove(IEntity entity);
    }
} // namespace TerraScape.EntitySystem
