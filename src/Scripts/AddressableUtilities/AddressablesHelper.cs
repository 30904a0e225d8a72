using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace TerraScape.AddressableUtilities
{
    public static class AddressablesHelper
    {
        /// <summary>
        /// Loads a text asset by its addressable key and waits for it; if it isn't ready at once, the second callback gets it when it is.
        /// </summary>
        public static void SyncLoadingTextAsset(string key, Action<string> onLoaded, Action<string> onLoadedLater)
        {
            AsyncOperationHandle<TextAsset> handle = Addressables.LoadAssetAsync<TextAsset>(key);
            if (handle.IsDone)
            {
                if (handle.Result != null)
                {
                    onLoaded?.Invoke(handle.Result.text);
                }
                else
                {
                    Debug.LogError("Text asset not found: " + key);
                }
                return;
            }
            handle.Completed += loaded =>
            {
                if (loaded.Result != null)
                {
                    onLoadedLater?.Invoke(loaded.Result.text);
                }
            };
        }
    }
}
