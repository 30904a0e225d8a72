// Stand-in for Addressables' static Addressables class (Unity Addressables): scenes through SceneManager, assets through Resources.
using System;
using System.IO;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single,
            bool activateOnLoad = true, int priority = 100)
        {
            AddressableOperation<SceneInstance> operation = new AddressableOperation<SceneInstance>();
            string sceneName = SceneName(key);
            AsyncOperation load = SceneManager.LoadSceneAsync(sceneName, loadMode);
            if (load == null)
            {
                operation.Complete(default(SceneInstance), new InvalidKeyException(key));
                return new AsyncOperationHandle<SceneInstance>(operation);
            }
            load.priority = priority;
            load.allowSceneActivation = activateOnLoad;
            operation.Progress = () => load.progress;
            load.completed += _ => operation.Complete(new SceneInstance(SceneManager.GetSceneByName(sceneName), load));
            return new AsyncOperationHandle<SceneInstance>(operation);
        }

        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(AsyncOperationHandle<SceneInstance> handle, bool autoReleaseHandle = true)
        {
            return UnloadSceneAsync(handle.Result, autoReleaseHandle);
        }

        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(SceneInstance scene, bool autoReleaseHandle = true)
        {
            AddressableOperation<SceneInstance> operation = new AddressableOperation<SceneInstance>();
            AsyncOperation unload = SceneManager.UnloadSceneAsync(scene.Scene);
            if (unload == null)
            {
                operation.Complete(scene);
            }
            else
            {
                operation.Progress = () => unload.progress;
                unload.completed += _ => operation.Complete(scene);
            }
            return new AsyncOperationHandle<SceneInstance>(operation);
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            AddressableOperation<TObject> operation = new AddressableOperation<TObject>();
            operation.Complete(LoadAsset<TObject>(key));
            return new AsyncOperationHandle<TObject>(operation);
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false)
        {
            AddressableOperation<GameObject> operation = new AddressableOperation<GameObject>();
            GameObject prefab = LoadAsset<GameObject>(key);
            operation.Complete(prefab == null ? new GameObject(ResourcePath(key)) : Object.Instantiate(prefab, parent, instantiateInWorldSpace));
            return new AsyncOperationHandle<GameObject>(operation);
        }

        public static void Release<TObject>(TObject obj)
        {
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
        }

        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance == null)
            {
                return false;
            }
            Object.Destroy(instance);
            return true;
        }

        private static TObject LoadAsset<TObject>(object key)
        {
            Object loaded = Resources.Load(ResourcePath(key), typeof(TObject));
            if (loaded is TObject asset)
            {
                return asset;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(typeof(TObject)))
            {
                return (TObject)(object)ScriptableObject.CreateInstance(typeof(TObject));
            }
            if (typeof(TObject) == typeof(GameObject))
            {
                return default(TObject);
            }
            return (TObject)Activator.CreateInstance(typeof(TObject), true);
        }

        private static string ResourcePath(object key)
        {
            string path = (key ?? string.Empty).ToString().Replace('\\', '/');
            int resources = path.LastIndexOf("Resources/", StringComparison.OrdinalIgnoreCase);
            if (resources >= 0)
            {
                path = path.Substring(resources + "Resources/".Length);
            }
            string extension = Path.GetExtension(path);
            return string.IsNullOrEmpty(extension) ? path : path.Substring(0, path.Length - extension.Length);
        }

        private static string SceneName(object key)
        {
            return Path.GetFileNameWithoutExtension((key ?? string.Empty).ToString().Replace('\\', '/'));
        }
    }

    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(object key) : base("No scene or asset is registered for key '" + key + "'.")
        {
            Key = key;
        }

        public object Key { get; }
    }
}
