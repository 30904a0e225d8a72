// Stand-in for UnityEngine.SceneManagement's Scene and LoadSceneMode (Unity engine): a loaded scene and its root objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public enum UnloadSceneOptions
    {
        None = 0,
        UnloadAllEmbeddedSceneObjects = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        private readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        internal SceneData Data
        {
            get { return SceneManager.GetData(m_Handle); }
        }

        public int handle
        {
            get { return m_Handle; }
        }

        public string name
        {
            get { SceneData data = Data; return data != null ? data.Name : null; }
        }

        public string path
        {
            get { SceneData data = Data; return data != null ? "Assets/Scenes/" + data.Name + ".unity" : null; }
        }

        public int buildIndex
        {
            get { SceneData data = Data; return data != null ? data.BuildIndex : -1; }
        }

        public bool isLoaded
        {
            get { SceneData data = Data; return data != null && data.IsLoaded; }
        }

        public int rootCount
        {
            get { SceneData data = Data; return data != null ? data.LiveRoots().Count : 0; }
        }

        public bool IsValid()
        {
            return Data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            SceneData data = Data;
            return data != null ? data.LiveRoots().ToArray() : new GameObject[0];
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            SceneData data = Data;
            if (data != null)
            {
                rootGameObjects.AddRange(data.LiveRoots());
            }
        }

        public bool Equals(Scene other)
        {
            return m_Handle == other.m_Handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene scene && Equals(scene);
        }

        public override int GetHashCode()
        {
            return m_Handle;
        }

        public static bool operator ==(Scene lhs, Scene rhs)
        {
            return lhs.m_Handle == rhs.m_Handle;
        }

        public static bool operator !=(Scene lhs, Scene rhs)
        {
            return lhs.m_Handle != rhs.m_Handle;
        }

        public override string ToString()
        {
            return name ?? "Invalid scene";
        }
    }

    internal sealed class SceneData
    {
        public readonly int Handle;
        public readonly string Name;
        public readonly int BuildIndex;
        public bool IsLoaded;
        public readonly List<GameObject> Roots = new List<GameObject>();

        public SceneData(int handle, string name, int buildIndex)
        {
            Handle = handle;
            Name = name;
            BuildIndex = buildIndex;
        }

        public Scene AsScene()
        {
            return new Scene(Handle);
        }

        public List<GameObject> LiveRoots()
        {
            Roots.RemoveAll(go => go.m_Destroyed);
            return Roots;
        }
    }
}
