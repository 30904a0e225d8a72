using UnityEngine;

namespace TerraScape.Configs
{
    public static class HexMetrics
    {
        public const float OuterToInner = 0.866025404f;

        public const float OuterRadius = 10f;

        public const float InnerRadius = OuterRadius * OuterToInner;

        public const int ChunkSizeX = 4, ChunkSizeZ = 4;

        public static Texture2D noiseSource;

        public static Color[] perturbArray;

        public static void SetNoiseSourceAndCalculatePerturbArray(Texture2D source)
        {
            noiseSource = source;

            perturbArray = source != null ? source.GetPixels() : null;
        }

        public static HexEdgeType GetEdgeType(int elevation1, int elevation2)
        {
            if (elevation1 == elevation2)
            {
                return HexEdgeType.Flat;
            }
            int delta = elevation2 - elevation1;
            if (delta == 1 || delta == -1)
            {
                return HexEdgeType.Slope;
            }
            return HexEdgeType.Cliff;
        }

        public static Texture2D ArrayToImage(float[,] values)
        {
            int width = values.GetLength(0);
            int height = values.GetLength(1);

            Texture2D image = new Texture2D(width, height);
            image.filterMode = FilterMode.Point;
            image.wrapMode = TextureWrapMode.Clamp;

            Color[] pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    float value = values[x, y];
                    pixels[y * width + x] = new Color(value, value, value, 1f);
                }
            }
            image.SetPixels(pixels);

            return image;
        }

        public static float[,] MultiplyMaps(float[,] map1, float[,] map2)
        {
            int width = map1.GetLength(0);
            int height = map1.GetLength(1);
            float[,] result = new float[width, height];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    result[x, y] = map1[x, y] * map2[x, y];
                }
            }
            return result;
        }

        public static float[,] AddMap(float[,] map1, float[,] map2)
        {
            int width = map1.GetLength(0);
            int height = map1.GetLength(1);
            float[,] result = new float[width, height];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    result[x, y] = Mathf.Clamp01(map1[x, y] + map2[x, y]);
                }
            }
            return result;
        }

        public static float[,] ConvertArrayToBinary(float[,] map, float threshold)
        {
            int width = map.GetLength(0);
            int height = map.GetLength(1);
            float[,] result = new float[width, height];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    result[x, y] = map[x, y] >= threshold ? 1f : 0f;
                }
            }
            return result;
        }

        /// <summary>
        /// Falls smoothly from 1 at edge0 to 0 at edge1, so that a radial gradient becomes an island: full in the middle, empty at the rim.
        /// </summary>
        public static float Smoothstep(float edge0, float edge1, float x)
        {
            if (edge0 == edge1)
            {
                return x < edge0 ? 1f : 0f;
            }
            float t = Mathf.Clamp01((x - edge0) / (edge1 - edge0));
            return 1f - t * t * (3f - 2f * t);
        }

        public static float RescaleValue(float value, float oldMin, float oldMax, float newMin, float newMax)
        {
            return newMin + (value - oldMin) * (newMax - newMin) / (oldMax - oldMin);
        }
    }
}
