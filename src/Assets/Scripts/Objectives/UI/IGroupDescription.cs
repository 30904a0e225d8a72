/*
 * Exposes a group name string through a read-only property.
 */
using TerraScape.Configs;

namespace TerraScape.Objectives
{
    public interface IGroupDescription
    {
        string GetGroup { get; }
    }
} // namespace TerraScape.Objectives
