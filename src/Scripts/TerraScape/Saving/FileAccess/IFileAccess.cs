/*
 * Defines the contract for platform file storage. It covers save-location getters, generic save
 * and read in binary, JSON or default form, delete, copy, existence checks and save-game listings,
 * and reports results through callbacks instead of return values. It also carries shared Encrypt
 * and Decrypt helpers for implementers. Encrypt takes the UTF-8 bytes of a string, applies Triple
 * DES in ECB mode with the MD5 hash of a fixed string as key, and Base64-encodes the result.
 * Decrypt reverses those steps in the opposite order.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using TerraScape.Save;

namespace TerraScape.Saving
{
    public interface IFileAccess
    {
        /// <summary>
        /// Its MD5 hash is the key for both helpers, so changing this string leaves anything
        /// encrypted earlier undecryptable.
        /// </summary>
        private static string encryptionHashKey = "ENCRYPTION_KEY_PLACEHOLDER";

        void Initialize();
        string GetDefaultSavePath();
        string GetSaveGamePath();
        string GetMPSaveGamePath();
        string GetAutoSaveGamePath();
        void Save<T>(T data, string filePath, bool append = false, Action<bool> callback = null);
        void SaveAsBinary<T>(T data, string filePath, bool append = false, Action<bool> callback = null);
        void SaveAsJson<T>(T data, string filePath, bool append = false, Action<bool> callback = null);
        void Read<T>(string filePath, Action<T> callbackSuccess = null, Action callbackFailure = null);
        void ReadFromBinary<T>(string filePath, Action<T> callbackSuccess = null, Action callbackFailure = null);
        void ReadFromJson<T>(string filePath, Action<T> callbackSuccess = null, Action callbackFailure = null);
        void Delete(string path, Action callbackSuccess = null, Action callbackFailure = null);
        void Copy(string path, string destinationPath, bool overwrite = true, Action callbackSuccess = null, Action callbackFailure = null);
        void GetAllSaveGames(SaveGameType saveGameType, Action<List<string>> callback, bool orderedByDate = true);
        void GetAllSaveGamesSinceDate(SaveGameType saveGameType, Action<List<string>> callback, DateTime sinceDate, bool orderedByDate = true);
        void GetAutoSaveGame(SaveGameType saveGameType, Action<string> callback);

        void FileExists(string path, Action<bool> callback);

        /// <summary>
        /// Output length grows in 8-byte blocks because of the provider's default PKCS7 padding,
        /// e.g. a 5-byte input becomes 8 bytes, which is 12 Base64 characters, and an 8-byte input
        /// becomes 16 bytes.
        /// </summary>
        protected static string Encrypt(string data)
        {
            string key = encryptionHashKey;
            byte[] encryptedBytes;

            byte[] inputBytes = UTF8Encoding.UTF8.GetBytes(data);

            MD5CryptoServiceProvider md5Crypto = new MD5CryptoServiceProvider();
            // MD5 yields 16 bytes, which Triple DES accepts as a key; ECB uses no IV, so sharing
            // key and mode is all Encrypt and Decrypt need to agree.
            TripleDESCryptoServiceProvider desCrypto = new TripleDESCryptoServiceProvider
            {
                Key = md5Crypto.ComputeHash(UTF8Encoding.UTF8.GetBytes(key)),
                Mode = CipherMode.ECB
            };

            ICryptoTransform desEncryptor = desCrypto.CreateEncryptor();

            encryptedBytes = desEncryptor.TransformFinalBlock(inputBytes, 0, inputBytes.Length);

            return Convert.ToBase64String(encryptedBytes);
        }

        protected static string Decrypt(string data)
        {
            string key = encryptionHashKey;

            byte[] decryptedBytes;
            // Input that is not Base64 throws a FormatException here.
            byte[] inputBytes = Convert.FromBase64String(data);

            MD5CryptoServiceProvider md5Crypto = new MD5CryptoServiceProvider();
            TripleDESCryptoServiceProvider desCrypto = new TripleDESCryptoServiceProvider
            {
                Key = md5Crypto.ComputeHash(UTF8Encoding.UTF8.GetBytes(key)),
                Mode = CipherMode.ECB
            };

            ICryptoTransform desDecryptor = desCrypto.CreateDecryptor();

            // Data not produced by Encrypt with the same key normally fails padding removal and
            // throws a CryptographicException.
            decryptedBytes = desDecryptor.TransformFinalBlock(inputBytes, 0, inputBytes.Length);

            return UTF8Encoding.UTF8.GetString(decryptedBytes);
        }
    }
}
