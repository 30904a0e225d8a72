using System.Collections.Generic;

namespace TerraScape.WFC.Test.Hexagons
{
    /// <summary>
    /// One cell of the map while its module is chosen.
    /// </summary>
    public class Slot
    {
        public int index;
        public int x;
        public int z;

        List<Module> possibleModules;

        public Slot(int index, int x, int z, List<Module> possibleModules)
        {
            this.index = index;
            this.x = x;
            this.z = z;
            this.possibleModules = new List<Module>(possibleModules);
        }

        public bool IsCollapsed
        {
            get
            {
                return possibleModules.Count == 1;
            }
        }

        public List<Module> GetPossibleModulesList()
        {
            return possibleModules;
        }
    }
}
