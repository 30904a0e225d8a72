/*
 * Keeps one lazily loaded MetaProgressionData in memory and saves it to a main file, with a
 * three-deep rotation of backup copies. The first use of GetData runs LoadAndFallbackToBackup,
 * which tries the main file, then backup, prev and prev_prev, and finally a fresh instance. A
 * successful read passes the version check in Read and then ApplyLoadedData, is stored in data,
 * and gets InitializeCache. Backups rotate once, at subsystem registration, and the objective and
 * profile queries hand off to the loaded data.
 */
using Mirror;
using System;
using System.Collections.Generic;

using TerraScape.Configs;
using TerraScape.GameEvents;

using TerraScape.Objectives;
using TerraScape.PlayerProfile;
using TerraScape.Saving;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public static class MetaProgression
    {
        /// <summary>
        /// Each name is joined with saveAppendix and the default save path through
        /// FileAccess.FilenameToPath to build a full file path.
        /// </summary>
        private static string saveName = "MetaData";
        private static string saveAppendix = ".save";

        private static string backupName = "MetaData_backup";
        private static string backupPrevName = "MetaData_backup_prev";
        private static string backupPrevPrevName = "MetaData_backup_prev_prev";

        /// <summary>
        /// Save stamps this value, and Read accepts only "v0001" and "v0002", so a new value must
        /// also be added to Read and ApplyLoadedData or its own files will be rejected on load.
        /// </summary>
        public static string currentMetaProgressionSaveVersion = "v0002";

        /// <summary>
        /// Null until the first GetData access or Load call; the static queries all reach it
        /// through GetData, so any of them can set off a load.
        /// </summary>
        private static MetaProgressionData data = null;

        /// <summary>
        /// It is only exposed through SaveTime; nothing in this class uses it.
        /// </summary>
        private static float saveTime = 90;

        /// <summary>
        /// Set to true only when ApplyLoadedData handles a "v0001" file, and never reset here.
        /// </summary>
        public static bool validateAchievementsOnInit { get; private set; } = false;

        public static MetaProgressionData GetData
        {
            get
            {
                if (data == null)
                {
                    LoadAndFallbackToBackup();
                }
                return data;
            }
        }

        public static float SaveTime { get => saveTime; }

        /// <summary>
        /// Creates up to 3 consecutive backups, shifting the older ones back by one.
        /// </summary>
        [RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void CreateBackupMetaData()
        {
            // The order matters: prev moves to prev_prev first, then backup to prev, then main to
            // backup, so each file is copied before it is overwritten. After this runs, the main
            // save and backup hold the same contents.
            FileAccess.Instance.Copy(FileAccess.FilenameToPath(FileAccess.Instance.GetDefaultSavePath(), backupPrevName, saveAppendix),
                FileAccess.FilenameToPath(FileAccess.Instance.GetDefaultSavePath(), backupPrevPrevName, saveAppendix), true);
            FileAccess.Instance.Copy(FileAccess.FilenameToPath(FileAccess.Instance.GetDefaultSavePath(), backupName, saveAppendix),
                FileAccess.FilenameToPath(FileAccess.Instance.GetDefaultSavePath(), backupPrevName, saveAppendix), true);
            FileAccess.Instance.Copy(FileAccess.FilenameToPath(FileAccess.Instance.GetDefaultSavePath(), saveName, saveAppendix),
                FileAccess.FilenameToPath(FileAccess.Instance.GetDefaultSavePath(), backupName, saveAppendix), true);
        }

        /// <summary>
        /// With create true, a missing ID gets a new ObjectiveData added to the profile instead of
        /// returning null.
        /// </summary>
        public static ObjectiveData GetObjectiveData(string uniqueID, bool create = false)
        {
            return GetData.GetObjectiveDataFast(uniqueID, create);
        }

        /// <summary>
        /// Get all objectives of a specific type.
        /// </summary>
        /// <param name="objectiveType"></param>
        /// <returns></returns>
        public static int GetObjectiveAmountByType(ObjectiveType objectiveType)
        {
            return GetData.GetObjectiveAmountByType(objectiveType);
        }
        /// <summary>
        /// Get all completed objectives of a specific type.
        /// </summary>
        /// <param name="objectiveType"></param>
        /// <returns></returns>
        public static int GetCompletedObjectiveAmountByType(ObjectiveType objectiveType)
        {
            return GetData.GetCompletedObjectiveAmountByType(objectiveType);
        }
        /// <summary>
        /// Get all completed objectives of a specific type.
        /// </summary>
        /// <param name="objectiveType"></param>
        /// <returns></returns>
        public static List<ObjectiveData> GetCompletedObjectivesByType(ObjectiveType objectiveType)
        {
            return GetData.GetCompletedObjectivesByType(objectiveType);
        }
        /// <summary>
        /// Get all the objectives from the profile given a specific type.
        /// </summary>
        /// <param name="objectiveType"></param>
        /// <returns></returns>
        public static List<ObjectiveData> GetAllObjectivesByType(ObjectiveType objectiveType)
        {
            return GetData.GetAllObjectivesByType(objectiveType);
        }

        public static MetaPlayerData GetPlayerProfileData()
        {
            return GetData.PlayerProfile;
        }

        /// <summary>
        /// Check if an objective is completed
        /// </summary>
        /// <param name="uniqueID"></param>
        /// <returns></returns>
        public static bool IsObjectiveCompleted(string uniqueID)
        {
            // Here create is false, so an unknown ID returns false and adds no entry.
            ObjectiveData objectiveData = GetObjectiveData(uniqueID);
            if (objectiveData == null || objectiveData.state != GameEventState.Completed)
                return false;
            return true;
        }

        public static void Save(Action<bool> callback = null)
        {
            // The version is stamped before writing so that the next Read passes its version
            // check.
            GetData.version = currentMetaProgressionSaveVersion;
            // Only the main file is written; backups pick up these contents at the next rotation.
            FileAccess.Instance.Save(GetData, FileAccess.FilenameToPath(FileAccess.Instance.GetDefaultSavePath(), saveName, saveAppendix), false, callback);
        }

        public static void Load(Action<MetaProgressionData> callbackSuccess = null, Action callbackFailure = null)
        {
            Read(saveName,
                (MetaProgressionData loadedData) =>
                {
                    // ApplyLoadedData may set validateAchievementsOnInit for "v0001" data.
                    loadedData = ApplyLoadedData(loadedData);
                    data = loadedData;
                    data.InitializeCache();
                    callbackSuccess?.Invoke(loadedData);
                },
                () =>
                {
                    // On failure an empty instance replaces data, but nothing is written to disk
                    // here.
                    data = new MetaProgressionData();
                    data.InitializeCache();
                    callbackFailure?.Invoke();
                });
        }

        public static void LoadAndFallbackToBackup(Action<MetaProgressionData> callbackSuccess = null, Action callbackFailure = null)
        {
            // Fallback order: main, backup, prev, prev_prev, then a new empty instance. Each step
            // runs only from the failure callback of the step before.
            Load(callbackSuccess, () =>
            {
                Read(backupName,
                    (MetaProgressionData loadedData) =>
                    {
                        Debug.LogFormat("META PROGRESSION - Loaded backup");
                        loadedData = ApplyLoadedData(loadedData);
                        data = loadedData;
                        data.InitializeCache();
                        callbackSuccess?.Invoke(loadedData);
                        // Saving rewrites the main file from the recovered backup, so the next
                        // launch reads the main file directly.
                        Save();
                    },
                    () =>
                    {
                        Read(backupPrevName,
                        (MetaProgressionData loadedData) =>
                        {
                            Debug.LogFormat("META PROGRESSION - Loaded prev backup");
                            loadedData = ApplyLoadedData(loadedData);
                            data = loadedData;
                            data.InitializeCache();
                            callbackSuccess?.Invoke(loadedData);
                            // After recovering from prev, the main file is saved and backup is
                            // refilled from prev, so prev and backup match again.
                            Save();
                            // add back the lost backup
                            FileAccess.Instance.Copy(FileAccess.FilenameToPath(FileAccess.Instance.GetDefaultSavePath(), backupPrevName, saveAppendix),
                                FileAccess.FilenameToPath(FileAccess.Instance.GetDefaultSavePath(), backupName, saveAppendix), true);
                        },
                        () =>
                        {
                            Read(backupPrevPrevName,
                            (MetaProgressionData loadedData) =>
                            {
                                Debug.LogFormat("META PROGRESSION - Loaded prev prev backup");
                                loadedData = ApplyLoadedData(loadedData);
                                data = loadedData;
                                data.InitializeCache();
                                callbackSuccess?.Invoke(loadedData);
                                // Save restores the main file; the two copies below refill prev
                                // and backup.
                                Save();
                                // add back the lost backups
                                FileAccess.Instance.Copy(FileAccess.FilenameToPath(FileAccess.Instance.GetDefaultSavePath(), backupPrevPrevName, saveAppendix),
                                    FileAccess.FilenameToPath(FileAccess.Instance.GetDefaultSavePath(), backupPrevName, saveAppendix), true);
                                // Both copies read from prev_prev, so all three backups end up
                                // holding the recovered contents.
                                FileAccess.Instance.Copy(FileAccess.FilenameToPath(FileAccess.Instance.GetDefaultSavePath(), backupPrevPrevName, saveAppendix),
                                    FileAccess.FilenameToPath(FileAccess.Instance.GetDefaultSavePath(), backupName, saveAppendix), true);

                            },
                            () =>
                            {
                                // No Save follows, so the main file stays unreadable until
                                // something calls Save.
                                Debug.LogFormat("META PROGRESSION - Created new");
                                data = new MetaProgressionData();
                                data.InitializeCache();
                                // The failure callback fires even though data now holds a usable
                                // empty instance.
                                callbackFailure?.Invoke();
                            });
                        });
                    });
            });
        }
        
        /// <summary>
        /// Wraps FileAccess.Read and treats a null result or an unsupported version as a failure,
        /// so callers only see data they can use. FileAccess's own failure callback is passed
        /// through unchanged.
        /// </summary>
        private static void Read(string name, Action<MetaProgressionData> callbackSuccess, Action callbackFailure)
        {
            FileAccess.Instance.Read(FileAccess.FilenameToPath(FileAccess.Instance.GetDefaultSavePath(), name, saveAppendix),
                (MetaProgressionData loadedData) =>
                {
                    // Example: a file whose version is "v0003" or empty goes to callbackFailure,
                    // and the fallback chain moves on to the next file.
                    if (loadedData == null || (loadedData.version != "v0001" && loadedData.version != "v0002"))
                    {
                        callbackFailure?.Invoke();
                        return;
                    }
                    callbackSuccess?.Invoke(loadedData);
                },
                callbackFailure);
        }

        private static MetaProgressionData ApplyLoadedData(MetaProgressionData metaProgressionData)
        {
            // Read already filters null and unknown versions, so this guard only matters when data
            // reaches here by another route.
            if (metaProgressionData == null || string.IsNullOrEmpty(metaProgressionData.version))
            {
                return new MetaProgressionData();
            }

            switch (metaProgressionData.version)
            {
                case "v0001":
                    // Old-format data is kept as it is, but the flag lets later code know
                    // achievements need checking.
                    validateAchievementsOnInit = true;
                    return metaProgressionData;
                case "v0002":
                    return metaProgressionData;
                // Any unrecognised version falls back to empty data rather than keeping unknown
                // contents.
                default:
                    return new MetaProgressionData();
            }
        }
    }
}
