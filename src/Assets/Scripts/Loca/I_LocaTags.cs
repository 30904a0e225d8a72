/*
 * Lets an object supply its localization tags at runtime as a list.
 */
using System.Collections.Generic;

namespace TerraScape.Loca
{
    public interface IDynamicLocaTags
    {
        List<LocaTag> GetLocaTags();
    }
} // namespace TerraScape.Loca
