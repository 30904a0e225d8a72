/*
 * Turns registered transforms to face the main camera each frame by running a parallel transform
 * job. Awake publishes the static Instance and waits for the game initialization event. One frame
 * after that, it caches the main camera, marks itself initialized and builds the
 * TransformAccessArray from the list. AddElement and RemoveElement edit the list and rebuild the
 * array; before initialization the rebuild is skipped and Update does nothing. The array is
 * disposed when the manager is destroyed.
 */
using System;
using System.Collections.Generic;
using TerraScape.Gameplay;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Jobs;

namespace TerraScape.Optimizations
{
    public struct BillboardJob : IJobParallelForTransform
    {
        public Vector3 cameraPosition;

        public void Execute(int index, TransformAccess transform)
        {
            Vector3 direction = cameraPosition - transform.position;

            // LookRotation points the transform's forward axis from its position toward the
            // camera.
            transform.rotation = Quaternion.LookRotation(direction);
        }
    }

    public class BillboardJobManager : MonoBehaviour
    {
        public static BillboardJobManager Instance { get; private set; }
        
        Transform cameraTransform;
        private bool initialized;
        List<Transform> transformElements = new List<Transform>();
        TransformAccessArray jobElements;
        
        private void Awake()
        {
            Instance = this;
            // Subscribing here means the camera is looked up only after the game reports
            // initialization complete.
            Game.currentGame.onGameInitializationComplete += Initialize;
        }

        private void Initialize()
        {
            // Unsubscribes first, so a repeated event does not start the delayed setup twice.
            Game.currentGame.onGameInitializationComplete -= Initialize;
            StartCoroutine(DelayedInitialization());
        }

        private System.Collections.IEnumerator DelayedInitialization()
        {
            // Waits one frame before reading Camera.main.
            yield return null;
            
            cameraTransform = UnityEngine.Camera.main.transform;
            initialized = true;
            
            CreateJobArray();
        }

        private void OnDestroy()
        {
            TryDisposeJobArray();
            Instance = null;
        }

        public static void AddElement(Transform transform)
        {
            // Calls made before Awake or after destruction are dropped, so such transforms are
            // never registered.
            if (Instance == null)
                return;
            
            Instance.transformElements.Add(transform);
            
            Instance.CreateJobArray();
        }
        
        public static void RemoveElement(Transform transform)
        {
            if (Instance == null)
                return;
            
            Instance.transformElements.Remove(transform);
            
            Instance.CreateJobArray();
        }
        
        void Update()
        {
            if (!initialized)
                return;

            LookAtCamera();
        }

        private void LookAtCamera()
        {
            if(transformElements.Count == 0 || cameraTransform == null)
                return;

            BillboardJob job = new BillboardJob
            {
                cameraPosition = cameraTransform.position
            };

            JobHandle jobHandle = job.Schedule(jobElements);
            
            // Complete blocks until every rotation is written, so the job finishes within this
            // Update.
            jobHandle.Complete();
        }

        private void CreateJobArray()
        {
            if(!initialized)
                return;

            // The whole array is disposed and rebuilt on every add or remove, so each change costs
            // time in proportion to the element count.
            TryDisposeJobArray();
            
            jobElements = new TransformAccessArray(transformElements.Count);

            for(int i = 0; i < transformElements.Count; i++)
            {
                jobElements.Add(transformElements[i]);
            }
        }

        private void TryDisposeJobArray()
        {
            if (jobElements.isCreated)
            {
                jobElements.Dispose();
            }
        }
    }
}
