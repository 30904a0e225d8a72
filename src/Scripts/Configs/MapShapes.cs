using System;
using System.Collections.Generic;

namespace TerraScape.Configs
{
    [Serializable]
    public class MapShapes
    {
        public List<MapShapeConfigurations> mapShapeConfigurations = new List<MapShapeConfigurations>();
        public List<LandscapeConfigurations> landscapeConfigurations = new List<LandscapeConfigurations>();

        public MapShapeConfigurations? GetMapShapeConfigurationsByMapShape(MapShape mapShape)
        {
            for (int i = 0; i < mapShapeConfigurations.Count; i++)
            {
                if (mapShapeConfigurations[i].mapShape == mapShape)
                {
                    return mapShapeConfigurations[i];
                }
            }
            return null;
        }

        public LandscapeConfigurations? GetLandscapeConfigurationsByLandscapeType(LandscapeType landscapeType)
        {
            for (int i = 0; i < landscapeConfigurations.Count; i++)
            {
                if (landscapeConfigurations[i].landscapeType == landscapeType)
                {
                    return landscapeConfigurations[i];
                }
            }
            return null;
        }
    }
}
