/*
 * Keeps a most-recent-first list of entered command strings, capped at 100 entries, and persists
 * it to a file named from saveName and saveAppendix under FileAccess's default save path. The
 * static loadedCommands is the shared instance: Save always writes it, not the instance it is
 * called on. Load copies the file's history into the calling instance and then makes that instance
 * loadedCommands. AddToCommandHistory saves after every accepted change.
 */
using System.Collections.Generic;
using TerraScape.Saving;
using System;
using UnityEngine;
using UnityEngine.Video;

namespace TerraScape.Gameplay
{
    [Serializable]
    public class PlayerCommandData
    {
        /// <summary>
        /// Starts as an empty instance, so history calls work before any Load has replaced it.
        /// </summary>
        public static PlayerCommandData loadedCommands = new PlayerCommandData();

        [SerializeField][HideInInspector]
        private List<string> commandHistoy = new List<string>();
        private static int commandCount = 100;
        public static string saveName = "playercommands";

        public static string saveAppendix = ".save";

        public List<string> GetCommandHistory()
        {
            return commandHistoy;
        }

        public void AddToCommandHistory(string command)
        {
            // A command is added only when it differs from the newest entry, so repeats in a row
            // collapse: with ["b","a"], adding "b" changes nothing and adding "c" gives
            // ["c","b","a"].
            if (commandHistoy.Count > 0 && !commandHistoy[0].Equals(command)
                || commandHistoy.Count == 0)
            {
                commandHistoy.Insert(0, command);

                if (commandHistoy.Count > commandCount)
                {
                    // Keeps the first 100 entries, which drops the oldest.
                    commandHistoy = commandHistoy.GetRange(0, commandCount);
                }

                Save();
            }
        }

        public void Save(Action<bool> callback = null)
        {
            string savePath = FileAccess.Instance.GetDefaultSavePath();
            string path = FileAccess.FilenameToPath(savePath, saveName, saveAppendix);
            PlayerCommandData save = PlayerCommandData.loadedCommands;
            FileAccess.Instance.Save<PlayerCommandData>(save, path, false, callback);
        }

        public PlayerCommandData Load(Action<PlayerCommandData> callbackSuccess = null, Action callbackFailure = null)
        {
            string savePath = FileAccess.Instance.GetDefaultSavePath();
            string path = FileAccess.FilenameToPath(savePath, saveName, saveAppendix);
            FileAccess.Instance.Read<PlayerCommandData>(path, (PlayerCommandData commandData) =>
            {
                if (commandData != null)
                {
                    // Applies the same 100-entry cap to data read from disk. A null read leaves
                    // this instance and loadedCommands unchanged, but callbackSuccess is still
                    // called with loadedCommands.
                    if (commandData.commandHistoy.Count > commandCount)
                    {
                        commandHistoy = new List<string>(commandData.commandHistoy.GetRange(0, commandCount));
                    }
                    else
                    {
                        commandHistoy = new List<string>(commandData.commandHistoy);
                    }

                    PlayerCommandData.loadedCommands = this;
                }

                if (callbackSuccess != null)
                {
                    callbackSuccess(PlayerCommandData.loadedCommands);
                }
            }, callbackFailure);

            return this;
        }

    }
}
