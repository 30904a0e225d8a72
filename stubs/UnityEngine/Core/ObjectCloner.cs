// Stand-in for the Unity engine's Instantiate: clones a GameObject hierarchy, a component's object, a ScriptableObject or an asset.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        private sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object x, Object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(Object obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null || original.m_Destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            Component component = original as Component;
            if ((object)go == null && (object)component != null)
            {
                go = component.gameObject;
            }
            if ((object)go != null)
            {
                Dictionary<Object, Object> map = CloneHierarchy(go, parent, worldSpace, position, rotation);
                return map[original];
            }
            ScriptableObject so = original as ScriptableObject;
            if ((object)so != null)
            {
                ScriptableObject copy = ScriptableObject.CreateInstance(so.GetType(), target =>
                {
                    SerializedFields.NotifyBeforeSerialize(so);
                    SerializedFields.CopyInto(so, target, null);
                }, true);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            Object clone = original.CloneShallow();
            clone.name = original.name + "(Clone)";
            return clone;
        }

        private static Dictionary<Object, Object> CloneHierarchy(GameObject source, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(new ReferenceComparer());
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            bool wasCreatingAsset = EngineWorld.s_CreatingAsset;
            EngineWorld.s_CreatingAsset = false;
            GameObject root;
            try
            {
                root = CreateShell(source, map, pairs, true);
            }
            finally
            {
                EngineWorld.s_CreatingAsset = wasCreatingAsset;
            }
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                SerializedFields.NotifyBeforeSerialize(pair.Key);
                SerializedFields.CopyInto(pair.Key, pair.Value, map);
            }
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                SerializedFields.NotifyAfterDeserialize(pair.Value);
            }
            root.name = source.name + "(Clone)";
            Transform rootTransform = root.transform;
            if ((object)parent != null && !parent.m_Destroyed)
            {
                rootTransform.SetParent(parent, false);
            }
            if (position.HasValue)
            {
                rootTransform.position = position.Value;
                rootTransform.rotation = rotation ?? Quaternion.identity;
            }
            else if ((object)parent == null || worldSpace)
            {
                rootTransform.position = source.transform.position;
                rootTransform.rotation = source.transform.rotation;
            }
            root.m_ActiveSelf = source.m_ActiveSelf;
            if (root.activeInHierarchy)
            {
                EngineWorld.SyncHierarchy(root);
            }
            return map;
        }

        private static GameObject CreateShell(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs, bool isRoot)
        {
            GameObject clone = new GameObject(source.name);
            clone.m_ActiveSelf = !isRoot && source.m_ActiveSelf;
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.isStatic = source.isStatic;
            map[source] = clone;
            Transform sourceTransform = source.transform;
            RectTransform sourceRect = sourceTransform as RectTransform;
            if ((object)sourceRect != null)
            {
                EngineWorld.AddComponentWithoutMessages(clone, typeof(RectTransform));
                ((RectTransform)clone.transform).CopyLayout(sourceRect);
            }
            clone.transform.CopyLocalPose(sourceTransform);
            map[sourceTransform] = clone.transform;
            foreach (Component component in source.m_Components.ToArray())
            {
                if (component is Transform || component.m_Destroyed)
                {
                    continue;
                }
                Component copy = EngineWorld.AddComponentWithoutMessages(clone, component.GetType());
                Behaviour behaviour = component as Behaviour;
                if ((object)behaviour != null)
                {
                    ((Behaviour)copy).SetEnabledSilently(behaviour.enabled);
                }
                map[component] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(component, copy));
            }
            foreach (Transform child in sourceTransform.m_Children.ToArray())
            {
                if (child.m_Destroyed)
                {
                    continue;
                }
                GameObject childClone = CreateShell(child.gameObject, map, pairs, false);
                childClone.transform.SetParent(clone.transform, false);
                childClone.transform.CopyLocalPose(child);
            }
            return clone;
        }
    }
}
