/*
 * Reads and writes save data as JSON under Unity's persistent data folder, either as plain JSON
 * text or as a string serialized with BinaryFormatter, optionally passed through
 * IFileAccess.Encrypt first. Save picks the format from a global game setting, while Read always
 * tries encrypted binary first and falls back to plain JSON text, so JSON saves load whatever the
 * setting says. Results go to callbacks invoked synchronously before each method returns, and
 * failures are logged rather than thrown. The listing methods scan the single-player or
 * multiplayer folder, keep files ending in the save suffix and can sort them newest first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Linq;
using TerraScape.Save;
using UnityEngine;

namespace TerraScape.Saving
{
    public class PCFileAccess : IFileAccess
    {
        #region Attributes

        /// <summary>
        /// Captured once when the type is initialized; every path getter below is built from this
        /// value.
        /// </summary>
        private static string persitentPath = Application.persistentDataPath;

        /// <summary>
        /// Relative folder names joined to the persistent path by the getters, so a root of P
        /// yields "P/saves/" with a trailing slash.
        /// </summary>
        protected static string saveGameDirectory = "saves/";
        protected static string mpSaveGameDirectory = "savesMP/";

        #endregion



        #region Initialization/

        /// <summary>
        /// No setup is needed because all state is static and set by field initializers.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Returns the same root as GetAutoSaveGamePath, so autosaves sit beside the "saves"
        /// folders rather than inside them.
        /// </summary>
        public string GetDefaultSavePath()
        {
            return persitentPath;
        }

        public string GetSaveGamePath()
        {
            return string.Format("{0}/{1}", persitentPath, saveGameDirectory);
        }

        public string GetMPSaveGamePath()
        {
            return string.Format("{0}/{1}", persitentPath, mpSaveGameDirectory);
        }

        public string GetAutoSaveGamePath()
        {
            return persitentPath;
        }

        #endregion



        #region Write

        /// <summary>
        /// Dispatches on the global saveAsEncriptedBinary setting: true writes encrypted binary,
        /// false writes plain JSON text; the unencrypted binary writer is never chosen here.
        /// </summary>
        public void Save<T>(T data, string filePath, bool append = false, Action<bool> callback = null)
        {
            Debug.LogFormat("## PCFileAccess - Save {0}", filePath);
            if (Settings.GameSettings.gameSettings.saveAsEncriptedBinary)
            {
                SaveAsEncryptedBinary(data, filePath, append, callback);
            }
            else
            {
                SaveAsJson(data, filePath, append, callback);
            }
        }
        
        /// <summary>
        /// Writes the JSON text as one BinaryFormatter string. If data is null nothing is written
        /// and callback is not invoked at all.
        /// </summary>
        public void SaveAsBinary<T>(T data, string filePath, bool append = false, Action<bool> callback = null)
        {
            if (data != null)
            {
                try
                {
                    // Ensures the target folder exists before File.Create, which would otherwise
                    // fail on a missing directory; a failure here reports false and stops before
                    // any file is touched.
                    string directory = FileAccess.PathToDirectory(filePath);
                    if (!string.IsNullOrWhiteSpace(directory))
                    {
                        if (!Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    callback?.Invoke(false);
                    return;
                }
                FileStream fileStream = null;
                try
                {
                    // File.Create replaces any existing file, so the append flag has no effect in
                    // this format.
                    fileStream = File.Create(filePath);
                    string jsonUnencrypted = JsonUtility.ToJson(data, true);
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(fileStream, jsonUnencrypted);
                    fileStream.Close();
                    // The stream is closed before the success callback, so a callback that reopens
                    // the file finds it complete.
                    callback?.Invoke(true);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    fileStream?.Close();
                    callback?.Invoke(false);
                }
            }
        }

        /// <summary>
        /// Same flow as SaveAsBinary, except the JSON is encrypted before serialization; the
        /// readers decrypt it with IFileAccess.Decrypt. A null data argument leaves the file
        /// untouched and callback uninvoked.
        /// </summary>
        public void SaveAsEncryptedBinary<T>(T data, string filePath, bool append = false, Action<bool> callback = null)
        {
            if (data != null)
            {
                try
                {
                    string directory = FileAccess.PathToDirectory(filePath);
                    if (!string.IsNullOrWhiteSpace(directory))
                    {
                        if (!Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    callback?.Invoke(false);
                    return;
                }
                FileStream fileStream = null;
                try
                {
                    fileStream = File.Create(filePath);
                    string jsonUnencrypted = JsonUtility.ToJson(data, true);
                    // The pretty-printed JSON is what gets encrypted, so the decrypted text must
                    // go straight to JsonUtility.FromJson on load.
                    string jsonEncrypted = IFileAccess.Encrypt(jsonUnencrypted);
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(fileStream, jsonEncrypted);
                    fileStream.Close();
                    callback?.Invoke(true);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    fileStream?.Close();
                    callback?.Invoke(false);
                }
            }
        }
        
        /// <summary>
        /// Writes pretty-printed JSON text. Unlike the binary writers, append is passed to
        /// StreamWriter, so true adds this document after any existing content instead of replacing
        /// it.
        /// </summary>
        public void SaveAsJson<T>(T data, string filePath, bool append = false, Action<bool> callback = null)
        {
            if (data != null)
            {
                try
                {
                    string directory = FileAccess.PathToDirectory(filePath);
                    if (!string.IsNullOrWhiteSpace(directory))
                    {
                        if (!Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }
                    }
                } catch (Exception e)
                {
                    Debug.LogException(e);
                    callback?.Invoke(false);
                    return;
                }
                
                StreamWriter writer = null;
                try
                {
                    // Created inside the try so a bad path or locked file lands in the catch and
                    // reports false.
                    writer = new StreamWriter(filePath, append);
                    string jsonUnencrypted = JsonUtility.ToJson(data, true);
                    writer.Write(jsonUnencrypted);
                    writer.Close();
                    callback?.Invoke(true);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    if (writer != null) writer.Close();
                    callback?.Invoke(false);
                }
            }
        }

        #endregion



        #region Read

        /// <summary>
        /// Every call to BindToType throws, so deserialization only succeeds when the formatter
        /// never has to resolve a type through the binder, as with the single string the save
        /// methods write; any other payload surfaces as a SerializationException.
        /// </summary>
        private class StringOnlyBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                throw new System.Runtime.Serialization.SerializationException("Unexpected type in save file: " + typeName);
            }
        }

        /// <summary>
        /// Public entry point for loading; it does not consult the save-format setting and always
        /// uses the encrypted-binary-then-JSON path.
        /// </summary>
        public void Read<T>(string filePath, Action<T> callbackSuccess = null, Action callbackFailure = null)
        {
            ReadFromEncryptedBinaryOrJson(filePath, callbackSuccess, callbackFailure);
        }

        public void ReadFromBinary<T>(string filePath, Action<T> callbackSuccess = null, Action callbackFailure = null)
        {
            FileStream fileStream = null;
            try
            {
                BinaryFormatter bf = new BinaryFormatter { Binder = new StringOnlyBinder() };
                fileStream = File.Open(filePath, FileMode.Open);
                // The deserialized object is cast to string, so a payload that is not a string
                // ends in the general catch and callbackFailure.
                T data = JsonUtility.FromJson<T>((string)bf.Deserialize(fileStream));
                fileStream.Close();

                callbackSuccess?.Invoke(data);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                fileStream?.Close();
                callbackFailure?.Invoke();
            }
        }

        public void ReadFromEncryptedBinary<T>(string filePath, Action<T> callbackSuccess = null, Action callbackFailure = null)
        {
            FileStream fileStream = null;
            try
            {
                fileStream = File.Open(filePath, FileMode.Open);
                // The binder is attached inline so the decryption step only ever sees a string.
                string jsonEncrypted = (string)new BinaryFormatter { Binder = new StringOnlyBinder() }.Deserialize(fileStream);
                string jsonUnencrypted = IFileAccess.Decrypt(jsonEncrypted);
                T data = JsonUtility.FromJson<T>(jsonUnencrypted);
                fileStream.Close();

                callbackSuccess?.Invoke(data);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                fileStream?.Close();

                callbackFailure?.Invoke();
            }
        }
        
        /// <summary>
        /// Reads the whole file as text and parses it; a missing file, an I/O error or a JSON parse
        /// exception all lead to callbackFailure.
        /// </summary>
        public void ReadFromJson<T>(string filePath, Action<T> callbackSuccess = null, Action callbackFailure = null)
        {
            StreamReader reader = null;
            try
            {
                reader = new StreamReader(filePath);
                string jsonUnencrypted = reader.ReadToEnd();
                // Closed before parsing so the file handle is released even if FromJson throws.
                reader.Close();

                T data = JsonUtility.FromJson<T>(jsonUnencrypted);

                callbackSuccess?.Invoke(data);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                if (reader != null) reader.Close();
                callbackFailure?.Invoke();
            }
        }
        
        /// <summary>
        /// Same fallback as the encrypted variant below but without decryption.
        /// </summary>
        private void ReadFromBinaryOrJson<T>(string filePath, Action<T> callbackSuccess = null, Action callbackFailure = null)
        {
            FileStream fileStream = null;
            try
            {
                BinaryFormatter bf = new BinaryFormatter { Binder = new StringOnlyBinder() };
                fileStream = File.Open(filePath, FileMode.Open);
                string jsonUnencrypted = (string)bf.Deserialize(fileStream);
                T data = JsonUtility.FromJson<T>(jsonUnencrypted);

                fileStream.Close();
                callbackSuccess?.Invoke(data);
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                fileStream?.Close();
                ReadFromJson(filePath, callbackSuccess, callbackFailure);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                fileStream?.Close();
                callbackFailure?.Invoke();
            }
        }
        
        /// <summary>
        /// Tries the encrypted binary format first; if the formatter rejects the stream, for
        /// example because the file is plain JSON text written by SaveAsJson, the file is closed
        /// and reread with ReadFromJson. Other failures, such as decryption or JSON parsing errors,
        /// go to callbackFailure.
        /// </summary>
        private void ReadFromEncryptedBinaryOrJson<T>(string filePath, Action<T> callbackSuccess = null, Action callbackFailure = null)
        {
            FileStream fileStream = null;
            try
            {
                fileStream = File.Open(filePath, FileMode.Open);
                string jsonEncrypted =
                    (string)new BinaryFormatter { Binder = new StringOnlyBinder() }.Deserialize(fileStream);
                string jsonUnencrypted = IFileAccess.Decrypt(jsonEncrypted);
                T data = JsonUtility.FromJson<T>(jsonUnencrypted);
                fileStream.Close();

                callbackSuccess?.Invoke(data);
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                // The handle must be released before ReadFromJson opens the same file again.
                fileStream?.Close();
                ReadFromJson(filePath, callbackSuccess, callbackFailure);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                fileStream?.Close();
                callbackFailure?.Invoke();
            }
        }
        #endregion



        #region Delete

        /// <summary>
        /// Deleting a path that does not exist is not an error for File.Delete, so callbackSuccess
        /// still fires in that case.
        /// </summary>
        public void Delete(string path, Action callbackSuccess = null, Action callbackFailure = null)
        {
            try
            {
                File.Delete(path);
                callbackSuccess?.Invoke();
            }
            catch(Exception e)
            {
                Debug.LogException(e);
                callbackFailure?.Invoke();
            }
        }

        #endregion



        #region Copy

        /// <summary>
        /// With the default overwrite of true an existing destination is replaced; with false an
        /// existing destination makes File.Copy throw and callbackFailure fires.
        /// </summary>
        public void Copy(string path, string destinationPath, bool overwrite = true, Action callbackSuccess = null, Action callbackFailure = null)
        {
            try
            {
                File.Copy(path, destinationPath, overwrite);
                callbackSuccess?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                callbackFailure?.Invoke();
            }
        }

        #endregion



        #region Other

        /// <summary>
        /// Paths come from FileAccess.Instance rather than this object's getters. A missing folder
        /// gives an empty list instead of an exception.
        /// </summary>
        public void GetAllSaveGames(SaveGameType saveGameType, Action<List<string>> callback, bool orderedByDate = true)
        {
            string[] savegames;
            if (saveGameType == SaveGameType.Multiplayer)
            {
                savegames = Directory.Exists(FileAccess.Instance.GetMPSaveGamePath()) ? Directory.GetFiles(FileAccess.Instance.GetMPSaveGamePath()) : new string[0];
            }
            else
            {
                savegames = Directory.Exists(FileAccess.Instance.GetSaveGamePath()) ? Directory.GetFiles(FileAccess.Instance.GetSaveGamePath()) : new string[0];
            }
            List<string> saveGameList = new List<string>();

            if (orderedByDate)
            {
                // Newest first: a file written at 12:00 is listed before one written at 10:00.
                // Sorting happens before filtering, so the filtered list keeps that order.
                savegames = savegames.OrderByDescending(f => new FileInfo(f).LastWriteTime).ToArray();
            }

            for (var i = 0; i < savegames.Length; i++)
            {
                // Only files whose names end with saveAppendix are kept, which drops any other
                // files in the save folder.
                if (savegames[i].EndsWith(TerraScape.Gameplay.GameData.saveAppendix))
                {
                    saveGameList.Add(savegames[i]);
                }
            }

            callback?.Invoke(saveGameList);
        }
        
        /// <summary>
        /// Same listing as GetAllSaveGames with an extra cutoff: a file last written exactly at
        /// sinceDate is kept because the comparison is inclusive.
        /// </summary>
        public void GetAllSaveGamesSinceDate(SaveGameType saveGameType, Action<List<string>> callback, DateTime sinceDate, bool orderedByDate = true)
        {
            string[] savegames;
            if (saveGameType == SaveGameType.Multiplayer)
            {
                savegames = Directory.Exists(FileAccess.Instance.GetMPSaveGamePath()) ? Directory.GetFiles(FileAccess.Instance.GetMPSaveGamePath()) : new string[0];
            }
            else
            {
                savegames = Directory.Exists(FileAccess.Instance.GetSaveGamePath()) ? Directory.GetFiles(FileAccess.Instance.GetSaveGamePath()) : new string[0];
            }
            List<string> saveGameList = new List<string>();

            if (orderedByDate)
            {
                savegames = savegames.OrderByDescending(f => new FileInfo(f).LastWriteTime).ToArray();
            }

            for (var i = 0; i < savegames.Length; i++)
            {
                // The date test runs only after the suffix test passes, so other files in the
                // folder are never checked for their write time.
                if (savegames[i].EndsWith(TerraScape.Gameplay.GameData.saveAppendix) && new FileInfo(savegames[i]).LastWriteTime >= sinceDate)
                {
                    saveGameList.Add(savegames[i]);
                }
            }

            callback?.Invoke(saveGameList);
        }

        /// <summary>
        /// Builds the fixed autosave file name for the chosen mode in the persistent root and hands
        /// back that path, or null when no such file exists.
        /// </summary>
        public void GetAutoSaveGame(SaveGameType saveGameType, Action<string> callback)
        {
            string path;
            if (saveGameType == SaveGameType.Multiplayer)
            {
                path = FileAccess.FilenameToPath(FileAccess.Instance.GetAutoSaveGamePath(), TerraScape.Gameplay.GameData.autosaveNameMP, TerraScape.Gameplay.GameData.saveAppendix);
            }
            else
            {
                path = FileAccess.FilenameToPath(FileAccess.Instance.GetAutoSaveGamePath(), TerraScape.Gameplay.GameData.autosaveName, TerraScape.Gameplay.GameData.saveAppendix);
            }
            
            if (File.Exists(path))
            {
                callback?.Invoke(path);
            }
            else
            {
                callback?.Invoke(null);
            }
        }
        
        /// <summary>
        /// Answers synchronously through the callback; File.Exists returns false rather than
        /// throwing for invalid or inaccessible paths.
        /// </summary>
        public void FileExists(string path, Action<bool> callback)
        {
            callback?.Invoke(File.Exists(path));
        }
        
        #endregion
    }
}
