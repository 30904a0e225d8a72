// Stand-in for the Unity engine's native object registry: creation, activation, messages and destruction of objects.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class EngineWorld
    {
        private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        private static readonly List<GameObject> s_Assets = new List<GameObject>();
        private static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        private static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_Updaters = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_LateUpdaters = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_FixedUpdaters = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_Invokers = new List<MonoBehaviour>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> s_DelayedDestroys = new List<KeyValuePair<Object, float>>();
        private static bool s_Compact;

        [ThreadStatic] private static GameObject s_PendingOwner;
        [ThreadStatic] private static Type s_PendingType;
        internal static bool s_CreatingAsset;

        internal static GameObject TakePendingOwner(Type type)
        {
            return type == s_PendingType ? s_PendingOwner : null;
        }

        internal static Component CreateComponent(GameObject owner, Type type)
        {
            GameObject previousOwner = s_PendingOwner;
            Type previousType = s_PendingType;
            s_PendingOwner = owner;
            s_PendingType = type;
            Component component;
            try
            {
                component = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            finally
            {
                s_PendingOwner = previousOwner;
                s_PendingType = previousType;
            }
            component.m_GameObject = owner;
            return component;
        }

        internal static void RegisterGameObject(GameObject go, bool asset)
        {
            if (asset)
            {
                go.m_IsAsset = true;
                s_Assets.Add(go);
                return;
            }
            s_GameObjects.Add(go);
            AddRoot(go, null);
        }

        internal static void RegisterScriptableObject(ScriptableObject so)
        {
            s_ScriptableObjects.Add(so);
        }

        internal static List<GameObject> LiveGameObjects()
        {
            if (s_Compact)
            {
                s_GameObjects.RemoveAll(go => go.m_Destroyed);
                s_Compact = false;
            }
            List<GameObject> result = new List<GameObject>(s_GameObjects.Count);
            foreach (GameObject go in s_GameObjects)
            {
                if (!go.m_Destroyed && !InAsset(go))
                {
                    result.Add(go);
                }
            }
            return result;
        }

        internal static bool InAsset(GameObject go)
        {
            Transform current = go.m_Transform;
            while ((object)current.m_Parent != null)
            {
                current = current.m_Parent;
            }
            return current.gameObject.m_IsAsset;
        }

        internal static GameObject CreateAsset(string name, Type[] components)
        {
            bool previous = s_CreatingAsset;
            s_CreatingAsset = true;
            try
            {
                return new GameObject(name, components);
            }
            finally
            {
                s_CreatingAsset = previous;
            }
        }

        internal static void AddRoot(GameObject go, SceneData scene)
        {
            if (go.m_IsAsset)
            {
                return;
            }
            SceneData target = scene ?? SceneManager.CreationTarget();
            go.m_Scene = target;
            target.Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            if (go.m_Scene != null)
            {
                go.m_Scene.Roots.Remove(go);
            }
        }

        internal static int GetRootIndex(GameObject go)
        {
            return go.m_Scene != null ? go.m_Scene.Roots.IndexOf(go) : 0;
        }

        internal static void SetRootIndex(GameObject go, int index)
        {
            if (go.m_Scene == null)
            {
                return;
            }
            List<GameObject> roots = go.m_Scene.Roots;
            roots.Remove(go);
            roots.Insert(Math.Max(0, Math.Min(index, roots.Count)), go);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent asking for invalid type " + (type != null ? type.FullName : "null"));
                return null;
            }
            if (go.m_Destroyed)
            {
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform))
                {
                    ConvertToRectTransform(go);
                    return go.m_Transform;
                }
                return null;
            }
            foreach (Type required in RequiredComponents(type))
            {
                if (go.GetComponent(required) == null)
                {
                    AddComponent(go, required);
                }
            }
            Component component = CreateComponent(go, type);
            SerializedFields.InitializeDefaults(component);
            SceneFiller.OnCreated(component);
            SerializedFields.NotifyAfterDeserialize(component);
            go.m_Components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if ((object)behaviour != null)
            {
                RegisterBehaviour(behaviour);
                SyncBehaviour(behaviour);
            }
            return component;
        }

        internal static Component AddComponentWithoutMessages(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform))
                {
                    ConvertToRectTransform(go);
                }
                return go.m_Transform;
            }
            Component component = CreateComponent(go, type);
            go.m_Components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                RegisterBehaviour(behaviour);
            }
            return component;
        }

        internal static IEnumerable<Type> RequiredComponents(Type type)
        {
            List<Type> result = new List<Type>();
            foreach (object attribute in type.GetCustomAttributes(true))
            {
                Type attributeType = attribute.GetType();
                if (attributeType.Name != "RequireComponentAttribute" && attributeType.Name != "RequireComponent")
                {
                    continue;
                }
                foreach (FieldInfo field in attributeType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (field.FieldType == typeof(Type) && field.GetValue(attribute) is Type required)
                    {
                        result.Add(required);
                    }
                }
                foreach (PropertyInfo property in attributeType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (property.PropertyType == typeof(Type) && property.GetIndexParameters().Length == 0 && property.GetValue(attribute) is Type required && !result.Contains(required))
                    {
                        result.Add(required);
                    }
                }
            }
            result.RemoveAll(t => t == type || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract);
            return result;
        }

        private static void ConvertToRectTransform(GameObject go)
        {
            Transform old = go.m_Transform;
            RectTransform rect = (RectTransform)CreateComponent(go, typeof(RectTransform));
            rect.CopyLocalPose(old);
            rect.m_Parent = old.m_Parent;
            if ((object)old.m_Parent != null)
            {
                List<Transform> siblings = old.m_Parent.m_Children;
                siblings[siblings.IndexOf(old)] = rect;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = rect;
                rect.m_Children.Add(child);
            }
            old.m_Children.Clear();
            go.m_Transform = rect;
            go.m_Components[0] = rect;
            old.m_Destroyed = true;
        }

        private static void RegisterBehaviour(MonoBehaviour behaviour)
        {
            Messages messages = Messages.For(behaviour.GetType());
            if (messages.Update != null)
            {
                s_Updaters.Add(behaviour);
            }
            if (messages.LateUpdate != null)
            {
                s_LateUpdaters.Add(behaviour);
            }
            if (messages.FixedUpdate != null)
            {
                s_FixedUpdaters.Add(behaviour);
            }
        }

        internal static void RegisterInvoker(MonoBehaviour behaviour)
        {
            if (!s_Invokers.Contains(behaviour))
            {
                s_Invokers.Add(behaviour);
            }
        }

        internal static void OnEnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour mono = behaviour as MonoBehaviour;
            if ((object)mono != null)
            {
                SyncBehaviour(mono);
            }
        }

        internal static void SyncHierarchy(GameObject go)
        {
            if (go.m_Destroyed || go.m_BeingDestroyed)
            {
                return;
            }
            foreach (Component component in go.m_Components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if ((object)behaviour != null)
                {
                    SyncBehaviour(behaviour);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (ReferenceEquals(child.m_Parent, go.m_Transform))
                {
                    SyncHierarchy(child.gameObject);
                }
            }
        }

        internal static void SyncBehaviour(MonoBehaviour behaviour)
        {
            GameObject go = behaviour.m_GameObject;
            if (behaviour.m_Destroyed || behaviour.m_BeingDestroyed || (object)go == null || go.m_BeingDestroyed)
            {
                return;
            }
            if (!behaviour.m_Awoken && go.activeInHierarchy)
            {
                behaviour.m_Awoken = true;
                SceneFiller.BeforeAwake(behaviour);
                QueueStart(behaviour);
                Messages.For(behaviour.GetType()).Call(behaviour, Messages.Kind.Awake);
                if (behaviour.m_Destroyed || behaviour.m_BeingDestroyed)
                {
                    return;
                }
            }
            bool active = go.activeInHierarchy;
            bool wanted = active && behaviour.enabled && behaviour.m_Awoken;
            if (wanted && !behaviour.m_EnableCalled)
            {
                behaviour.m_EnableCalled = true;
                Messages.For(behaviour.GetType()).Call(behaviour, Messages.Kind.OnEnable);
            }
            else if (!wanted && behaviour.m_EnableCalled)
            {
                behaviour.m_EnableCalled = false;
                Messages.For(behaviour.GetType()).Call(behaviour, Messages.Kind.OnDisable);
            }
            if (!active && behaviour.m_Coroutines.Count > 0)
            {
                behaviour.StopAllCoroutines();
            }
        }

        private static void QueueStart(MonoBehaviour behaviour)
        {
            if (!behaviour.m_StartQueued)
            {
                behaviour.m_StartQueued = true;
                s_StartQueue.Add(behaviour);
            }
        }

        internal static void RunStarts()
        {
            for (int pass = 0; pass < 100 && s_StartQueue.Count > 0; pass++)
            {
                MonoBehaviour[] pending = s_StartQueue.ToArray();
                bool startedAny = false;
                foreach (MonoBehaviour behaviour in pending)
                {
                    if (behaviour.m_Destroyed)
                    {
                        s_StartQueue.Remove(behaviour);
                        continue;
                    }
                    if (!behaviour.m_EnableCalled || behaviour.m_Started)
                    {
                        continue;
                    }
                    s_StartQueue.Remove(behaviour);
                    behaviour.m_Started = true;
                    startedAny = true;
                    Messages.For(behaviour.GetType()).Call(behaviour, Messages.Kind.Start);
                }
                if (!startedAny)
                {
                    break;
                }
            }
        }

        internal static void RunFixedUpdate()
        {
            RunUpdates(s_FixedUpdaters, Messages.Kind.FixedUpdate);
        }

        internal static void RunUpdate()
        {
            RunUpdates(s_Updaters, Messages.Kind.Update);
        }

        internal static void RunLateUpdate()
        {
            RunUpdates(s_LateUpdaters, Messages.Kind.LateUpdate);
        }

        private static void RunUpdates(List<MonoBehaviour> list, Messages.Kind kind)
        {
            list.RemoveAll(b => b.m_Destroyed);
            foreach (MonoBehaviour behaviour in list.ToArray())
            {
                if (behaviour.m_Started && behaviour.m_EnableCalled && !behaviour.m_Destroyed && !behaviour.m_BeingDestroyed)
                {
                    Messages.For(behaviour.GetType()).Call(behaviour, kind);
                }
            }
        }

        internal static void RunInvokes()
        {
            s_Invokers.RemoveAll(b => b.m_Destroyed || b.m_Invokes.Count == 0);
            foreach (MonoBehaviour behaviour in s_Invokers.ToArray())
            {
                foreach (MonoBehaviour.InvokeEntry entry in behaviour.m_Invokes.ToArray())
                {
                    if (behaviour.m_Destroyed || entry.DueTime > Time.time || !behaviour.m_Invokes.Contains(entry))
                    {
                        continue;
                    }
                    if (entry.RepeatRate < 0f)
                    {
                        behaviour.m_Invokes.Remove(entry);
                    }
                    else
                    {
                        entry.DueTime += Math.Max(entry.RepeatRate, 0.0001f);
                    }
                    if (behaviour.m_GameObject.activeInHierarchy)
                    {
                        Messages.Invoke(behaviour, entry.Method, null);
                    }
                }
            }
        }

        internal static void Broadcast(Messages.Kind kind, object argument)
        {
            foreach (GameObject go in LiveGameObjects())
            {
                if (go.m_Destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in go.m_Components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if ((object)behaviour != null && behaviour.m_EnableCalled)
                    {
                        Messages.For(behaviour.GetType()).Call(behaviour, kind, argument);
                    }
                }
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (delay > 0f)
            {
                s_DelayedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
                return;
            }
            if (!obj.m_DestroyQueued)
            {
                obj.m_DestroyQueued = true;
                s_DestroyQueue.Add(obj);
            }
        }

        internal static void ProcessDestroyQueue()
        {
            for (int i = s_DelayedDestroys.Count - 1; i >= 0; i--)
            {
                if (s_DelayedDestroys[i].Value <= Time.time)
                {
                    Object obj = s_DelayedDestroys[i].Key;
                    s_DelayedDestroys.RemoveAt(i);
                    QueueDestroy(obj, 0f);
                }
            }
            for (int pass = 0; pass < 100 && s_DestroyQueue.Count > 0; pass++)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed || obj.m_BeingDestroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if ((object)go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Transform transform = obj as Transform;
            if ((object)transform != null)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            Component component = obj as Component;
            if ((object)component != null)
            {
                DestroyComponent(component);
                return;
            }
            ScriptableObject so = obj as ScriptableObject;
            if ((object)so != null)
            {
                so.m_BeingDestroyed = true;
                Messages messages = Messages.For(so.GetType());
                messages.Call(so, Messages.Kind.OnDisable);
                messages.Call(so, Messages.Kind.OnDestroy);
                so.m_Destroyed = true;
                s_ScriptableObjects.Remove(so);
                return;
            }
            obj.m_Destroyed = true;
        }

        private static void DestroyComponent(Component component)
        {
            component.m_BeingDestroyed = true;
            MonoBehaviour behaviour = component as MonoBehaviour;
            if ((object)behaviour != null)
            {
                Messages messages = Messages.For(behaviour.GetType());
                if (behaviour.m_EnableCalled)
                {
                    behaviour.m_EnableCalled = false;
                    messages.Call(behaviour, Messages.Kind.OnDisable);
                }
                behaviour.StopAllCoroutines();
                if (behaviour.m_Awoken)
                {
                    messages.Call(behaviour, Messages.Kind.OnDestroy);
                }
            }
            component.m_Destroyed = true;
            if ((object)component.m_GameObject != null)
            {
                component.m_GameObject.m_Components.Remove(component);
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> subtree = new List<GameObject>();
            CollectSubtree(go, subtree);
            foreach (GameObject member in subtree)
            {
                member.m_BeingDestroyed = true;
            }
            foreach (GameObject member in subtree)
            {
                foreach (Component component in member.m_Components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if ((object)behaviour != null && behaviour.m_EnableCalled)
                    {
                        behaviour.m_EnableCalled = false;
                        Messages.For(behaviour.GetType()).Call(behaviour, Messages.Kind.OnDisable);
                    }
                }
            }
            foreach (GameObject member in subtree)
            {
                foreach (Component component in member.m_Components.ToArray())
                {
                    component.m_BeingDestroyed = true;
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if ((object)behaviour != null)
                    {
                        behaviour.StopAllCoroutines();
                        if (behaviour.m_Awoken)
                        {
                            Messages.For(behaviour.GetType()).Call(behaviour, Messages.Kind.OnDestroy);
                        }
                    }
                }
            }
            foreach (GameObject member in subtree)
            {
                foreach (Component component in member.m_Components)
                {
                    component.m_Destroyed = true;
                }
                member.m_Destroyed = true;
            }
            Transform parent = go.m_Transform.m_Parent;
            if ((object)parent != null)
            {
                parent.m_Children.Remove(go.m_Transform);
            }
            else
            {
                RemoveRoot(go);
            }
            if (go.m_IsAsset)
            {
                s_Assets.Remove(go);
            }
            s_Compact = true;
        }

        private static void CollectSubtree(GameObject go, List<GameObject> result)
        {
            result.Add(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                CollectSubtree(child.gameObject, result);
            }
        }

        internal static List<Object> FindObjects(Type type, bool includeInactive, bool firstOnly)
        {
            List<Object> result = new List<Object>();
            if (type == null)
            {
                return result;
            }
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                foreach (GameObject go in LiveGameObjects())
                {
                    if (!go.m_Destroyed && (includeInactive || go.activeInHierarchy))
                    {
                        result.Add(go);
                        if (firstOnly)
                        {
                            return result;
                        }
                    }
                }
            }
            if (type.IsInterface || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
            {
                foreach (GameObject go in LiveGameObjects())
                {
                    if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy))
                    {
                        continue;
                    }
                    foreach (Component component in go.m_Components)
                    {
                        if (!component.m_Destroyed && type.IsInstanceOfType(component))
                        {
                            result.Add(component);
                            if (firstOnly)
                            {
                                return result;
                            }
                        }
                    }
                }
            }
            if (type.IsInterface || typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
            {
                foreach (ScriptableObject so in s_ScriptableObjects.ToArray())
                {
                    if (!so.m_Destroyed && type.IsInstanceOfType(so))
                    {
                        result.Add(so);
                        if (firstOnly)
                        {
                            return result;
                        }
                    }
                }
            }
            return result;
        }

        internal static void DestroyScene(SceneData scene)
        {
            foreach (GameObject root in scene.Roots.ToArray())
            {
                DestroyNow(root);
            }
            scene.Roots.Clear();
        }

        internal static void ResetAll()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject go in s_Assets.ToArray())
            {
                DestroyNow(go);
            }
            foreach (ScriptableObject so in s_ScriptableObjects.ToArray())
            {
                DestroyNow(so);
            }
            s_GameObjects.Clear();
            s_Assets.Clear();
            s_ScriptableObjects.Clear();
            s_StartQueue.Clear();
            s_Updaters.Clear();
            s_LateUpdaters.Clear();
            s_FixedUpdaters.Clear();
            s_Invokers.Clear();
            s_DestroyQueue.Clear();
            s_DelayedDestroys.Clear();
            s_Compact = false;
        }
    }
}
