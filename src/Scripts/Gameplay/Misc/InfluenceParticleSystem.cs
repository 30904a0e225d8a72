/*
 * Flies a particle effect with a trail from where it was spawned to a target along an arched path,
 * then stops it and either returns it to an object pool or destroys it. Initialize must run first.
 * It records the start and target, sizes and colors the particles and trail from the size and sign
 * of the influence amount, and arms Update. Update advances a timer and moves the transform each
 * frame until the target is reached. It then hands off to OnParticleSystemStopped, either directly
 * or through Unity's stop callback.
 */
using DG.Tweening;
using TerraScape.Configs;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class InfluenceParticleSystem : MonoBehaviour
    {
        private float lerpHeightPosition = 5;

        private Vector3 startPosition;
        private Vector3 targetPosition;
        /// <summary>
        /// Full start-to-target offset; Update scales it by the speed curve to push the path
        /// forward or back along the line of travel.
        /// </summary>
        private Vector3 dir = Vector3.zero;

        private AnimationCurve speedCurve;
        private float startDelay;
        private AnimationCurve totalPointsMultiplier;
        private float duration;

        /// <summary>
        /// Seconds since arming, including the start delay; it is reset only when the effect goes
        /// back to the pool.
        /// </summary>
        private float timer;

        private bool initialized;

        private Color effectColor = Color.white;
        private GameObject pooledPrefab;

        private ParticleSystem ps;
        private ParticleSystem.MainModule main;
        private TrailRenderer tr;

        private bool reachedTarget = false;

        public void Initialize(PreviewSystem.InfluenceCellData data, Vector3 targetPosition, float duration, AnimationCurve speedCurve, float startDelay, float lerpHeightPosition, AnimationCurve totalPointsMultiplier, Color influencePositiveColor, Color influenceNegativeColor, GameObject pooledPrefab = null)
        {
            this.speedCurve = speedCurve;
            this.startDelay = startDelay;
            this.lerpHeightPosition = lerpHeightPosition;
            this.totalPointsMultiplier = totalPointsMultiplier;
            this.duration = duration;

            startPosition = transform.position;
            this.targetPosition = targetPosition;

            this.pooledPrefab = pooledPrefab;

            dir = this.targetPosition - startPosition;

            if (ps == null)
                ps = GetComponent<ParticleSystem>();
            if (tr == null)
                tr = GetComponent<TrailRenderer>();

            main = ps.main;
            // Lifetime covers the wait plus the flight, so particles emitted at spawn last until
            // arrival.
            main.startLifetime = duration + startDelay;

            // Size depends only on the magnitude, so amounts of +3 and -3 give the same size; the
            // sign picks the color below.
            main.startSize = totalPointsMultiplier.Evaluate(Mathf.Abs(data.TotalAmount()));

            if (data.TotalAmount() < 0)
            {
                effectColor = influenceNegativeColor;
            }
            else
            {
                effectColor = influencePositiveColor;
            }

            Gradient currentGradient = tr.colorGradient;
            // The trail keeps one color along its length and fades from fully opaque at the head
            // to transparent at the tail.
            currentGradient.SetKeys(new GradientColorKey[] { new GradientColorKey(effectColor, 0), new GradientColorKey(effectColor, 1) }, new GradientAlphaKey[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(0, 1) });

            tr.colorGradient = currentGradient;
            main.startColor = effectColor;

            initialized = true;
        }

        void Update()
        {
            if (!initialized||reachedTarget)
                return;
            timer += Time.deltaTime;
            if (timer >= startDelay)
            {
                // Normalized flight progress: with startDelay 0.5 and duration 2, a timer of 1.5
                // gives t = 0.5, and t stays at 1 once the flight time has passed.
                float t = Mathf.Clamp01((timer - startDelay) / duration);
                Vector3 bendPoint = speedCurve.Evaluate(t) * dir;
                var position = Vector3.Lerp(startPosition, targetPosition, t);
                //Add height to position
                Vector3 estimatedPosition = new Vector3(position.x,
                                                (Mathf.Sin(t * Mathf.PI) * lerpHeightPosition) + position.y,
                                                position.z);

                // The position sums three parts: the straight lerp, a sine arch that is zero at
                // both ends and peaks at lerpHeightPosition when t is 0.5 (5 units by default),
                // and the curve-scaled offset along dir.
                transform.position = estimatedPosition + bendPoint;


                // Arrival is tested by distance rather than by t reaching 1; setting reachedTarget
                // stops further updates.
                if (Vector3.Distance(transform.position, targetPosition) < .1f)
                {
                    reachedTarget = true;
                    // With a Callback stop action, Stop lets Unity call OnParticleSystemStopped
                    // once the particles finish; otherwise it is called at once.
                    if (ps.main.stopAction == ParticleSystemStopAction.Callback)
                    {
                        ps.Stop();
                        return;
                    }
                    OnParticleSystemStopped();
                }
            }
        }
        void OnParticleSystemStopped()
        {
            // A pooled instance clears its run state so the next Initialize starts fresh; an
            // instance without a pool prefab is destroyed.
            if (pooledPrefab != null)
            {
                timer = 0;
                reachedTarget = false;
                initialized=false;
                TerraScape.Optimizations.ObjectPool.Despawn(pooledPrefab,gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
