// Stand-in for UnityEngine's ScriptableObject (Unity engine): data objects made by CreateInstance or loaded as assets.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject()
        {
            EngineWorld.RegisterScriptableObject(this);
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            return CreateInstance(type, null, true);
        }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (Type type in SafeTypes(assembly))
                {
                    if ((type.Name == className || type.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(type))
                    {
                        return CreateInstance(type);
                    }
                }
            }
            Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name.");
            return null;
        }

        internal static ScriptableObject CreateInstance(Type type, Action<ScriptableObject> fill, bool notifyAfterDeserialize)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Instance of " + (type != null ? type.Name : "null") + " couldn't be created because it is not a ScriptableObject type.");
                return null;
            }
            ScriptableObject instance;
            try
            {
                instance = (ScriptableObject)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            SerializedFields.InitializeDefaults(instance);
            if (fill != null)
            {
                fill(instance);
            }
            if (notifyAfterDeserialize)
            {
                SerializedFields.NotifyAfterDeserialize(instance);
            }
            Messages messages = Messages.For(type);
            messages.Call(instance, Messages.Kind.Awake);
            messages.Call(instance, Messages.Kind.OnEnable);
            return instance;
        }

        private static Type[] SafeTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return Array.FindAll(e.Types, t => t != null);
            }
        }
    }
}
