/*
 * Rotates a set of configured GameObjects in two modes. Each element's speed is fixed once in
 * Start, either from the inspector or rolled between two constants. Permanent elements spin every
 * frame in Update by speed times axis degrees per second. Interval elements each get their own
 * endless coroutine that alternates a random pause with a random-length spin. NONE elements are
 * never rotated.
 */
using UnityEngine;
using TerraScape.Utilities;
using System.Collections;
using MyBox;

namespace TerraScape.Animations
{
    public class AnimationDummy : MonoBehaviour
    {
        public enum AnimationType
        {
            NONE,
            Permanent,
            Interval,
        }

        [System.Serializable]
        public struct AnimationObject
        {
            /// <summary>
            /// Chooses which of the next two fields is used: with MyBox ConditionalField, speed
            /// shows in the inspector only when this is off, and randomBetweenTwoConstants only
            /// when it is on.
            /// </summary>
            [SerializeField] bool useRandomSpeed;
            [SerializeField, ConditionalField("useRandomSpeed", true)] float speed;
            [SerializeField, ConditionalField("useRandomSpeed", false)] Vector2 randomBetweenTwoConstants;
            [SerializeField] public bool isLocal;
            [SerializeField] public Vector3 axis;
            [SerializeField] public AnimationType animationType;
            [SerializeField, ConditionalField("animationType", false, AnimationType.Interval)] public Vector2 waitInterval;
            [SerializeField, ConditionalField("animationType", false, AnimationType.Interval)] public Vector2 rotationInterval;
            [SerializeField] public GameObject gameObject;

            /// <summary>
            /// Rolls a new speed only when useRandomSpeed is set; otherwise the inspector speed is
            /// kept. Called on an array element, it updates that element in place.
            /// </summary>
            public void InitializeSpeed()
            {
                if (useRandomSpeed)
                {
                    speed = Helper.RandomRange((randomBetweenTwoConstants.x), (randomBetweenTwoConstants.y));
                }
            }
            public float Speed { get { return speed; } }
        }

        [SerializeField] AnimationObject[] animObjects;

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        void Start()
        {
            for (int i = 0; i < animObjects.Length; i++)
            {
                // Speed is rolled once here, so Permanent rotation keeps the same rate for the
                // object's whole lifetime.
                animObjects[i].InitializeSpeed();
                if (animObjects[i].animationType == AnimationType.Interval)
                {
                    // The struct is passed by value, so the coroutine works on its own copy, and
                    // the speeds it rolls later do not change the array entry.
                    StartCoroutine(AnimateInterval(animObjects[i]));
                }
            }
        }

        void Update()
        {
            for (int i = 0; i < animObjects.Length; i++)
            {
                if (animObjects[i].animationType == AnimationType.Permanent)
                {
                    // Rotate takes Euler degrees, so speed 90 with axis (0,1,0) turns the object
                    // 90 degrees per second about Y. The space is its own or the world's, per
                    // isLocal.
                    animObjects[i].gameObject.transform.Rotate((animObjects[i].Speed * animObjects[i].axis) * Time.deltaTime, animObjects[i].isLocal ? Space.Self : Space.World);
                }
            }
        }

        IEnumerator AnimateInterval(AnimationObject animObject)
        {
            while (true)
            {
                // Rolls the speed again on every cycle when random speed is enabled, so each spin
                // can run at a different rate.
                animObject.InitializeSpeed();
                float waitTime = Helper.RandomRange(animObject.waitInterval.x, animObject.waitInterval.y);
                yield return new WaitForSeconds(waitTime);

                float rotationDuration = Helper.RandomRange(animObject.rotationInterval.x, animObject.rotationInterval.y);
                float elapsedTime = 0f;

                // Spins by speed times deltaTime each frame until the rolled duration has elapsed,
                // so the last frame can run past the duration by up to one frame's time.
                while (elapsedTime < rotationDuration)
                {
                    var rot = animObject.Speed * Time.deltaTime;

                    animObject.gameObject.transform.Rotate((rot * animObject.axis), animObject.isLocal ? Space.Self : Space.World);

                    elapsedTime += Time.deltaTime;
                    yield return null;
                }
            }
        }
    }
}
