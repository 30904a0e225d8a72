/*
 * On Start, spawns count copies of the prefab under this object, one every spawnDelay seconds.
 * Each copy's ScorePointAnimator starts from the 3D origin toward the UI target, using the main
 * camera looked up once.
 */
using System.Threading.Tasks;
using UnityEngine;
using TerraScape.Utilities;

namespace TerraScape.Animations
{
    public class PointSpawnerDummy : MonoBehaviour
    {
        [SerializeField] Transform origin3DObject;
        [SerializeField] RectTransform targetUIObject;
        [SerializeField] GameObject pointPrefab;
        [SerializeField] float spawnDelay = 0.05f;
        /// <summary>
        /// Read only once, in Start: changing it later spawns nothing more, and 0 spawns nothing.
        /// </summary>
        public int count = 0;

        void Start()
        {
            TaskHelper.LogExceptions(TaskHelper.WaitOrCancel(SpawnPoints(count)));
        }
        async Task SpawnPoints(int count)
        {
            Camera mainCamera = Camera.main;
            for (int i = 0; i < count; i++)
            {
                SpawnPoint(mainCamera);
                // The delay also follows the last spawn, so the task ends spawnDelay seconds after
                // the final point.
                await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(spawnDelay));
            }
        }

        void SpawnPoint(Camera mainCamera)
        {
            ScorePointAnimator scorePointAnimator = Instantiate(pointPrefab, transform).GetComponent<ScorePointAnimator>();
            // A prefab without a ScorePointAnimator is still instantiated but is not animated.
            if (scorePointAnimator != null)
            {
                scorePointAnimator.StartTweening(mainCamera, origin3DObject, targetUIObject, null);
            }
        }
    }
}
