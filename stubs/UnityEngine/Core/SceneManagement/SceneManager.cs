// Stand-in for UnityEngine.SceneManagement's SceneManager (Unity engine): scenes built by builders that the host registers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private sealed class Registration
        {
            public string Name;
            public Action Build;
        }

        private sealed class LoadRequest
        {
            public Registration Scene;
            public int BuildIndex;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
        }

        private sealed class UnloadRequest
        {
            public SceneData Scene;
            public AsyncOperation Operation;
        }

        private static readonly List<Registration> s_Registered = new List<Registration>();
        private static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        private static readonly List<SceneData> s_Loaded = new List<SceneData>();
        private static readonly List<LoadRequest> s_PendingLoads = new List<LoadRequest>();
        private static readonly List<UnloadRequest> s_PendingUnloads = new List<UnloadRequest>();
        private static SceneData s_Active;
        private static SceneData s_DontDestroy;
        private static SceneData s_Building;
        private static int s_NextHandle = 1;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static void RegisterScene(string name, Action build)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("A scene needs a name.", nameof(name));
            }
            Registration existing = s_Registered.Find(r => r.Name == name);
            if (existing != null)
            {
                existing.Build = build;
                return;
            }
            s_Registered.Add(new Registration { Name = name, Build = build });
        }

        public static Scene GetActiveScene()
        {
            EnsureInitial();
            return s_Active.AsScene();
        }

        public static Scene GetSceneByName(string name)
        {
            EnsureInitial();
            SceneData data = s_Loaded.Find(s => s.Name == name);
            return data != null ? data.AsScene() : default(Scene);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Queue(Lookup(sceneName), mode, null);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            Queue(Lookup(sceneBuildIndex), mode, null);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Registration registration = Lookup(sceneName);
            return registration == null ? null : Queue(registration, mode, new AsyncOperation());
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            Registration registration = Lookup(sceneBuildIndex);
            return registration == null ? null : Queue(registration, mode, new AsyncOperation());
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            EnsureInitial();
            return QueueUnload(s_Loaded.Find(s => s.Name == sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            EnsureInitial();
            return QueueUnload(s_Loaded.Find(s => s.BuildIndex == sceneBuildIndex));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            return QueueUnload(scene.Data);
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options)
        {
            return QueueUnload(scene.Data);
        }

        internal static SceneData GetData(int handle)
        {
            SceneData data;
            return s_Scenes.TryGetValue(handle, out data) ? data : null;
        }

        internal static SceneData CreationTarget()
        {
            EnsureInitial();
            return s_Building ?? s_Active;
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            EnsureInitial();
            if (root.m_IsAsset || root.m_Scene == s_DontDestroy)
            {
                return;
            }
            EngineWorld.RemoveRoot(root);
            EngineWorld.AddRoot(root, s_DontDestroy);
        }

        internal static void ProcessPendingLoads()
        {
            while (s_PendingUnloads.Count > 0)
            {
                UnloadRequest unload = s_PendingUnloads[0];
                s_PendingUnloads.RemoveAt(0);
                Unload(unload.Scene);
                unload.Operation.Complete();
            }
            while (s_PendingLoads.Count > 0)
            {
                LoadRequest request = s_PendingLoads[0];
                if (request.Operation != null && !request.Operation.allowSceneActivation)
                {
                    request.Operation.SetProgress(0.9f);
                    return;
                }
                s_PendingLoads.RemoveAt(0);
                Load(request);
            }
        }

        internal static void ResetAll()
        {
            s_Scenes.Clear();
            s_Loaded.Clear();
            s_PendingLoads.Clear();
            s_PendingUnloads.Clear();
            s_Active = null;
            s_DontDestroy = null;
            s_Building = null;
        }

        private static void EnsureInitial()
        {
            if (s_DontDestroy == null)
            {
                s_DontDestroy = NewScene("DontDestroyOnLoad", -1);
                s_DontDestroy.IsLoaded = true;
            }
            if (s_Active == null)
            {
                s_Active = NewScene("Untitled", -1);
                s_Active.IsLoaded = true;
                s_Loaded.Add(s_Active);
            }
        }

        private static SceneData NewScene(string name, int buildIndex)
        {
            SceneData data = new SceneData(s_NextHandle++, name, buildIndex);
            s_Scenes[data.Handle] = data;
            return data;
        }

        private static Registration Lookup(string sceneName)
        {
            Registration registration = s_Registered.Find(r => r.Name == sceneName);
            if (registration == null && sceneName != null)
            {
                string shortName = sceneName.Replace('\\', '/');
                int slash = shortName.LastIndexOf('/');
                if (slash >= 0)
                {
                    shortName = shortName.Substring(slash + 1);
                }
                if (shortName.EndsWith(".unity", StringComparison.OrdinalIgnoreCase))
                {
                    shortName = shortName.Substring(0, shortName.Length - ".unity".Length);
                }
                registration = s_Registered.Find(r => r.Name == shortName);
            }
            if (registration == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            }
            return registration;
        }

        private static Registration Lookup(int buildIndex)
        {
            if (buildIndex < 0 || buildIndex >= s_Registered.Count)
            {
                Debug.LogError("Cannot load scene: Invalid scene with build index " + buildIndex);
                return null;
            }
            return s_Registered[buildIndex];
        }

        private static AsyncOperation Queue(Registration registration, LoadSceneMode mode, AsyncOperation operation)
        {
            if (registration == null)
            {
                return null;
            }
            s_PendingLoads.Add(new LoadRequest
            {
                Scene = registration,
                BuildIndex = s_Registered.IndexOf(registration),
                Mode = mode,
                Operation = operation
            });
            return operation;
        }

        private static AsyncOperation QueueUnload(SceneData data)
        {
            if (data == null || !data.IsLoaded || data == s_DontDestroy)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            EnsureInitial();
            if (s_Loaded.Count <= 1)
            {
                Debug.LogWarning("Unloading the last loaded scene " + data.Name + " is not supported.");
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            s_PendingUnloads.Add(new UnloadRequest { Scene = data, Operation = operation });
            return operation;
        }

        private static void Load(LoadRequest request)
        {
            EnsureInitial();
            SceneData previousActive = s_Active;
            if (request.Mode == LoadSceneMode.Single)
            {
                foreach (SceneData loaded in s_Loaded.ToArray())
                {
                    Unload(loaded);
                }
            }
            SceneData scene = NewScene(request.Scene.Name, request.BuildIndex);
            s_Loaded.Add(scene);
            SceneData previousBuilding = s_Building;
            if (request.Mode == LoadSceneMode.Single || s_Active == null || !s_Active.IsLoaded)
            {
                s_Active = previousActive;
                ChangeActive(scene);
            }
            s_Building = scene;
            try
            {
                SceneFiller.Build(request.Scene.Build);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                s_Building = previousBuilding;
            }
            scene.IsLoaded = true;
            UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler != null)
            {
                try
                {
                    handler(scene.AsScene(), request.Mode);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            if (request.Operation != null)
            {
                request.Operation.Complete();
            }
        }

        private static void Unload(SceneData scene)
        {
            if (!s_Loaded.Contains(scene))
            {
                return;
            }
            EngineWorld.DestroyScene(scene);
            scene.IsLoaded = false;
            s_Loaded.Remove(scene);
            UnityAction<Scene> handler = sceneUnloaded;
            if (handler != null)
            {
                try
                {
                    handler(scene.AsScene());
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            if (s_Active == scene)
            {
                s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : null;
            }
        }

        private static void ChangeActive(SceneData scene)
        {
            SceneData previous = s_Active;
            s_Active = scene;
            if (previous == scene)
            {
                return;
            }
            UnityAction<Scene, Scene> handler = activeSceneChanged;
            if (handler != null)
            {
                try
                {
                    handler(previous != null ? previous.AsScene() : default(Scene), scene.AsScene());
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
