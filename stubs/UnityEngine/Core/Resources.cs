// Stand-in for UnityEngine's Resources and ResourceRequest (Unity engine): assets loaded from the game's src/Resources folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset
        {
            get { return m_Asset; }
        }
    }

    public static class Resources
    {
        private static readonly string[] s_TextExtensions = { ".json", ".txt", ".csv", ".bytes", ".xml", ".yaml", ".html", ".md" };
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        private static string s_RootKey;
        private static string s_Root;

        internal static string Root
        {
            get
            {
                string configured = Environment.GetEnvironmentVariable("TERRASCAPE_RESOURCES");
                string key = configured ?? string.Empty;
                if (s_RootKey == key && s_Root != null)
                {
                    return s_Root;
                }
                s_RootKey = key;
                s_Root = FindRoot(configured);
                return s_Root;
            }
        }

        private static string FindRoot(string configured)
        {
            if (!string.IsNullOrEmpty(configured))
            {
                return Path.GetFullPath(configured);
            }
            string beside = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (Directory.Exists(beside))
            {
                return beside;
            }
            for (DirectoryInfo dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "src", "Resources");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return beside;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
            {
                return null;
            }
            Type type = systemTypeInstance ?? typeof(Object);
            string normalized = path.Replace('\\', '/').Trim('/');
            string key = normalized + "|" + type.FullName + "|" + Root;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && cached != null)
            {
                return cached;
            }
            Object loaded = LoadFile(FindFile(normalized), normalized, type);
            if (loaded != null)
            {
                s_Cache[key] = loaded;
            }
            return loaded;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            request.m_Asset = Load(path, type);
            request.Complete();
            return request;
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            T[] result = new T[all.Length];
            for (int i = 0; i < all.Length; i++)
            {
                result[i] = (T)all[i];
            }
            return result;
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            string normalized = (path ?? string.Empty).Replace('\\', '/').Trim('/');
            string folder = Path.Combine(Root, normalized);
            List<Object> result = new List<Object>();
            if (!Directory.Exists(folder))
            {
                Object single = Load(normalized, type);
                if (single != null)
                {
                    result.Add(single);
                }
                return result.ToArray();
            }
            List<string> files = new List<string>(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string relative = Path.GetRelativePath(Root, file).Replace('\\', '/');
                string assetPath = relative.Substring(0, relative.Length - Path.GetExtension(relative).Length);
                Object loaded = Load(assetPath, type);
                if (loaded != null && type.IsInstanceOfType(loaded) && !result.Contains(loaded))
                {
                    result.Add(loaded);
                }
            }
            return result.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        private static string FindFile(string assetPath)
        {
            string full = Path.Combine(Root, assetPath);
            string directory = Path.GetDirectoryName(full);
            string name = Path.GetFileName(full);
            if (directory == null || !Directory.Exists(directory))
            {
                return null;
            }
            string best = null;
            int bestRank = int.MaxValue;
            foreach (string file in Directory.GetFiles(directory))
            {
                string extension = Path.GetExtension(file);
                if (extension.Equals(".meta", StringComparison.OrdinalIgnoreCase) || Path.GetFileNameWithoutExtension(file) != name)
                {
                    continue;
                }
                int rank = Array.IndexOf(s_TextExtensions, extension.ToLowerInvariant());
                if (rank < 0)
                {
                    rank = s_TextExtensions.Length;
                }
                if (rank < bestRank)
                {
                    best = file;
                    bestRank = rank;
                }
            }
            return best;
        }

        private static Object LoadFile(string file, string assetPath, Type type)
        {
            string name = Path.GetFileName(assetPath);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (file == null || type.IsAbstract || !file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
                string json = File.ReadAllText(file);
                ScriptableObject asset = ScriptableObject.CreateInstance(type, so => JsonUtility.FromJsonOverwrite(json, so), false);
                if (asset != null)
                {
                    asset.name = name;
                }
                return asset;
            }
            if (type == typeof(TextAsset) || (type == typeof(Object) && file != null && IsText(file)))
            {
                if (file == null)
                {
                    return null;
                }
                TextAsset text = new TextAsset(File.ReadAllBytes(file));
                text.name = name;
                return text;
            }
            if (type == typeof(Object))
            {
                return null;
            }
            return Placeholder(type, name);
        }

        internal static Object Placeholder(Type type, string name)
        {
            if (type == typeof(GameObject))
            {
                return EngineLoop.CreatePrefab(name);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract)
                {
                    return null;
                }
                GameObject prefab = EngineLoop.CreatePrefab(name);
                return prefab.GetComponent(type) ?? prefab.AddComponent(type);
            }
            if (type.IsAbstract || typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return null;
            }
            try
            {
                Object placeholder = (Object)Activator.CreateInstance(type, true);
                placeholder.name = name;
                return placeholder;
            }
            catch (MissingMethodException)
            {
                return null;
            }
        }

        private static bool IsText(string file)
        {
            return Array.IndexOf(s_TextExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0;
        }

        internal static void ClearCache()
        {
            s_Cache.Clear();
        }
    }
}
