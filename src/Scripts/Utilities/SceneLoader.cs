using System;
using System.IO;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace TerraScape.Utilities
{
    /// <summary>
    /// Loads the game's scenes through Addressables and tells listeners when a scene has finished loading.
    /// </summary>
    public static class SceneLoader
    {
        public enum Scene
        {
            MainMenu,
            MainMenu_Loading,
            LoadingScene,
            Game,
        }

        public static Action onScenesLoaded;

        public static string GetSceneName(Scene scene)
        {
            return scene.ToString();
        }

        public static Scene GetSceneByName(string sceneName)
        {
            return (Scene)Enum.Parse(typeof(Scene), Path.GetFileNameWithoutExtension(sceneName));
        }

        public static bool IsSceneLoaded(Scene scene)
        {
            return SceneManager.GetSceneByName(GetSceneName(scene)).isLoaded;
        }

        public static AsyncOperationHandle<SceneInstance> LoadAddressableSceneStatic(Scene scene, Action onLoaded = null)
        {
            AsyncOperationHandle<SceneInstance> handle = Addressables.LoadSceneAsync(GetSceneName(scene), LoadSceneMode.Single);
            handle.Completed += loadHandle =>
            {
                if (loadHandle.Status == AsyncOperationStatus.Succeeded)
                {
                    onLoaded?.Invoke();
                    onScenesLoaded?.Invoke();
                }
            };
            return handle;
        }

        public static void Load(Scene scene)
        {
            LoadAddressableSceneStatic(scene);
        }

        public static void LoadGameSceneFromData()
        {
            LoadAddressableSceneStatic(Scene.Game);
        }

        public static void LoadGameLoadingSceneWithGameLoader()
        {
            LoadAddressableSceneStatic(Scene.LoadingScene, () => LoadAddressableSceneStatic(Scene.Game));
        }
    }
}
