using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TerraScape.Host
{
    /// <summary>
    /// A persistent call of an event as a scene or prefab holds it: when the object wakes, the event of the source
    /// (a button's click, a label's "finished") calls the method on the target. A copy of a prefab calls the copy's
    /// target, as in Unity.
    /// </summary>
    public class PersistentCall : MonoBehaviour
    {
        public Component source;
        public string eventName;
        public Component target;
        public string method;

        private void Awake()
        {
            // added to an object already awake, it wakes before its fields are set: Add joins it then
            if (source != null)
            {
                Join();
            }
        }

        private void Join()
        {
            const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo property = source.GetType().GetProperty(eventName, Members);
            UnityEvent unityEvent = (UnityEvent)(property != null ? property.GetValue(source) : source.GetType().GetField(eventName, Members).GetValue(source));
            MethodInfo call = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
            Action action = (Action)Delegate.CreateDelegate(typeof(Action), target, call);
            unityEvent.AddListener(() => action());
        }

        /// <summary>Adds to the button's object the call of the method on the target when the button is clicked.</summary>
        public static void Add(Button button, Component target, string method)
        {
            Add(button, nameof(Button.onClick), target, method);
        }

        /// <summary>Adds to the source's object the call of the method on the target when the source's event fires.</summary>
        public static void Add(Component source, string eventName, Component target, string method)
        {
            PersistentCall persistentCall = source.gameObject.AddComponent<PersistentCall>();
            persistentCall.source = source;
            persistentCall.eventName = eventName;
            persistentCall.target = target;
            persistentCall.method = method;
            if (source.gameObject.activeInHierarchy)
            {
                persistentCall.Join();
            }
        }
    }
}
