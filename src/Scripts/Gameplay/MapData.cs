/*
 * Describes a generated hex map: an ID and timestamp, the generation inputs (seed, size, shape,
 * landscape, elevation and curve offset) and two lists of cell data. An instance can be built with
 * defaults, from generation inputs, as a copy, or from every field. It writes itself to and reads
 * itself from a JSON file under projectDirectoryPath. Save refreshes the timestamp and can assign
 * a new ID, while Load copies the file's values into the calling instance.
 */
using System;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Saving;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Gameplay
{
    [Serializable]
    public class MapData
    {
        [SerializeField] public Timestamp timestamp;
        [SerializeField] public string mapId = "";

        [Header("NOTICE: modifiedCellDatas are hidden for performance - use the Inspector's debug mode to see them")]
        [SerializeField] public string seed = "";
        [SerializeField] public MapSize mapSize = MapSize.MEDIUM;
        [SerializeField] public MapShape mapShape = MapShape.ACTION;
        [SerializeField] public LandscapeType landscape = LandscapeType.FLAT;
        [SerializeField][Min(0)] public int elevationOffset = 0;
        /// <summary>
        /// Range and Min only constrain values edited in the Unity Inspector; the constructors and
        /// Load assign whatever they are given.
        /// </summary>
        [SerializeField][Range(-1.0f, 1.0f)] public float normalizedCurveOffsetX = 0.0f;
        [SerializeField][Range(-1.0f, 1.0f)] public float normalizedCurveOffsetY = 0.0f;
        /// <summary>
        /// Rebuilt from the two serialized floats on each read. It is not stored itself, so
        /// assigning the floats is the way to change it.
        /// </summary>
        public Vector2 normalizedCurveOffset => new Vector2(normalizedCurveOffsetX, normalizedCurveOffsetY);
        [SerializeField] public List<HexCellData> allCellDatas = new List<HexCellData>();
        [SerializeField] public List<HexCellData> modifiedCellDatas = new List<HexCellData>();

        public static string saveAppendix = ".mapsave.json";
        public static string savePrefix = "";
        public static string projectDirectoryPath = "Assets/ScriptableObjects/Maps/";


        public MapData()
        {
            this.timestamp = new Timestamp(System.DateTime.Now);
            // The ID is the hash of the current time as text. It can be negative, and two maps
            // created within the same clock tick get the same ID.
            this.mapId = System.DateTime.Now.GetHashCode().ToString();
            this.mapSize = MapSize.MEDIUM;
            this.mapShape = MapShape.ACTION;
            this.landscape = LandscapeType.FLAT;
            this.elevationOffset = 0;
            this.normalizedCurveOffsetX = 0.0f;
            this.normalizedCurveOffsetY = 0.0f;

            // The default constructor always draws a seed from Helper.GenerateRandomSeed instead
            // of keeping the empty initializer.
            SetRandomSeed();

            this.allCellDatas = new List<HexCellData>();
            this.modifiedCellDatas = new List<HexCellData>();
        }

        public MapData(string seed, MapSize mapSize, MapShape mapShape, LandscapeType landscape, int elevationOffset, Vector2 normalizedCurveOffset)
        {
            this.timestamp = new Timestamp(System.DateTime.Now);
            this.mapId = System.DateTime.Now.GetHashCode().ToString();
            this.mapSize = mapSize;
            this.mapShape = mapShape;
            this.landscape = landscape;
            this.elevationOffset = elevationOffset;
            this.normalizedCurveOffsetX = normalizedCurveOffset.x;
            this.normalizedCurveOffsetY = normalizedCurveOffset.y;

            // A null or empty seed is replaced by a random one, so passing an empty seed means
            // "pick one".
            if (String.IsNullOrEmpty(seed))
            {
                SetRandomSeed();
            }
            else
            {
                this.seed = seed;
            }

            this.allCellDatas = new List<HexCellData>();
            this.modifiedCellDatas = new List<HexCellData>();

        }

        /// <summary>
        /// Creates a copy
        /// </summary>
        /// <param name="mapData"></param>
        public MapData(MapData mapData)
        {
            // With null input nothing is copied, so the instance keeps its field initializers:
            // empty mapId and seed, MEDIUM, ACTION, FLAT, zero offsets, empty cell lists and a
            // default timestamp.
            if (mapData != null)
            {
                this.timestamp = mapData.timestamp;
                this.mapId = mapData.mapId;
                this.seed = mapData.seed;
                this.mapSize = mapData.mapSize;
                this.mapShape = mapData.mapShape;
                this.landscape = mapData.landscape;
                this.elevationOffset = mapData.elevationOffset;
                this.normalizedCurveOffsetX = mapData.normalizedCurveOffsetX;
                this.normalizedCurveOffsetY = mapData.normalizedCurveOffsetY;
                // The cell lists become new List instances with the same elements, so adding or
                // removing cells on the copy does not touch the source's lists.
                this.allCellDatas = new List<HexCellData>(mapData.allCellDatas);
                this.modifiedCellDatas = new List<HexCellData>(mapData.modifiedCellDatas);
            } 
        }

        public MapData(Timestamp timestamp, string mapId, string seed, MapSize mapSize, MapShape mapShape, LandscapeType landscape, int elevationOffset, Vector2 normalizedCurveOffset, List<HexCellData> allCellDatas, List<HexCellData> modifiedCellDatas)
        {
            this.timestamp = timestamp;
            this.mapId = mapId;
            this.seed = seed;
            this.mapSize = mapSize;
            this.mapShape = mapShape;
            this.landscape = landscape;
            this.elevationOffset = elevationOffset;
            this.normalizedCurveOffsetX = normalizedCurveOffset.x;
            this.normalizedCurveOffsetY = normalizedCurveOffset.y;
            // Both lists are copied, so null for either throws ArgumentNullException from the List
            // constructor.
            this.allCellDatas = new List<HexCellData>(allCellDatas);
            this.modifiedCellDatas = new List<HexCellData>(modifiedCellDatas);
        }

        public void SetRandomSeed()
        {
            string s = Helper.GenerateRandomSeed();
            this.seed = s;
        }


        public void Save(string filename, Action<bool> callback = null, bool createNewId = false)
        {
            
            // With createNewId the map is saved under a fresh time-based ID; either way, the
            // timestamp is reset to now before writing.
            if (createNewId)
            {
                mapId = System.DateTime.Now.GetHashCode().ToString();
            }
            timestamp = new Timestamp(System.DateTime.Now);

            string path = FileAccess.FilenameToPath(projectDirectoryPath, filename, saveAppendix);
            MapData mapData = this;
            // Serializes this instance to the path built from projectDirectoryPath, filename and
            // saveAppendix. The success flag is forwarded only when a callback was given.
            FileAccess.Instance.SaveAsJson<MapData>(mapData, path, false, (bool success) =>
            {
                if (callback != null)
                {
                    callback(success);
                }
            });
        }

        /// <summary>
        /// Only use in editor mode!
        /// Copys the values of loaded data into current data
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="callbackSuccess"></param>
        /// <param name="callbackFailure"></param>
        public void Load(string filename, Action<MapData> callbackSuccess = null, Action callbackFailure = null)
        {
            // Reads from the same path that Save builds for this filename.
            FileAccess.Instance.ReadFromJson<MapData>(FileAccess.FilenameToPath(projectDirectoryPath, filename, saveAppendix), (MapData mapData) =>
            {
                if (mapData != null)
                {
                    // timestamp is not copied, so this instance keeps its own timestamp while
                    // taking the loaded ID and map contents.
                    this.mapId = mapData.mapId;
                    this.seed = mapData.seed;
                    this.mapSize = mapData.mapSize;
                    this.mapShape = mapData.mapShape;
                    this.landscape = mapData.landscape;
                    this.elevationOffset = mapData.elevationOffset;
                    this.normalizedCurveOffsetX = mapData.normalizedCurveOffsetX;
                    this.normalizedCurveOffsetY = mapData.normalizedCurveOffsetY;
                    this.allCellDatas = new List<HexCellData>(mapData.allCellDatas);
                    this.modifiedCellDatas = new List<HexCellData>(mapData.modifiedCellDatas);
                }

                // callbackSuccess gets the loaded object, not this instance, and runs even when
                // the read produced null.
                if (callbackSuccess != null)
                {
                    callbackSuccess(mapData);
                }
            }, callbackFailure);
        }

    }
}
