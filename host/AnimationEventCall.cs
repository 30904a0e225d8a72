using System.Reflection;
using UnityEngine;

namespace TerraScape.Host
{
    /// <summary>
    /// Stands for the event of a clip that an animator plays in a looping state (Unity keeps a clip's events in the clip's
    /// asset and sends each one when the clip plays past it): once per clip length while the animator's bool is on, the
    /// method of that name is called on the behaviours of the animator's object, as the event's message would be. A copy
    /// of a prefab drives the copy's animator, as in Unity.
    /// </summary>
    public class AnimationEventCall : MonoBehaviour
    {
        public Animator animator;
        public string stateBool;
        public string method;
        public float clipLength;

        private float time;

        /// <summary>Adds to the animator's object the event that calls the method once per clip length while the state's bool is on.</summary>
        public static AnimationEventCall Add(Animator animator, string stateBool, string method, float clipLength)
        {
            AnimationEventCall call = animator.gameObject.AddComponent<AnimationEventCall>();
            call.animator = animator;
            call.stateBool = stateBool;
            call.method = method;
            call.clipLength = clipLength;
            return call;
        }

        private void Update()
        {
            if (!animator.GetBool(stateBool))
            {
                time = 0f;
                return;
            }
            time += Time.deltaTime;
            if (time < clipLength)
            {
                return;
            }
            time -= clipLength;
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, null, System.Type.EmptyTypes, null)?.Invoke(behaviour, null);
            }
        }
    }
}
