using System;
using System.Collections.Generic;

namespace TerraScape.Configs
{
    [Serializable]
    public class MapInfos
    {
        public List<Map> maps = new List<Map>();
        public List<MapChunkSize> chunkSizes = new List<MapChunkSize>();

        public Map GetMapBySizeAndShape(MapSize mapSize, MapShape mapShape)
        {
            return maps.Find(x => x.MapSize == mapSize && x.MapShape == mapShape);
        }

        public Map GetMapPreset(MapSize mapSize, MapShape mapShape, LandscapeType landscapeType)
        {
            Map preset = maps.Find(x => x.MapSize == mapSize && x.MapShape == mapShape && x.LandscapeType == landscapeType);
            return preset ?? GetMapBySizeAndShape(mapSize, mapShape);
        }

        public MapChunkSize? GetMapChunkSizesBySize(MapSize mapSize)
        {
            for (int i = 0; i < chunkSizes.Count; i++)
            {
                if (chunkSizes[i].mapSize == mapSize)
                {
                    return chunkSizes[i];
                }
            }
            return null;
        }

        public Map[] GetOrderedFreeKingdomPresets()
        {
            return GetOrderedPresets(x => x.IsKingdomTerra);
        }

        public Map[] GetOrderedScenarioPresets()
        {
            return GetOrderedPresets(x => x.IsScenarioTerra);
        }

        private Map[] GetOrderedPresets(Predicate<Map> match)
        {
            List<Map> result = maps.FindAll(match);
            result.Sort((a, b) => a.Order.CompareTo(b.Order));
            return result.ToArray();
        }
    }
}
