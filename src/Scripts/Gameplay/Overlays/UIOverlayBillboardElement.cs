/*
 * Makes visible overlay cell elements turn to face the main camera on every update tick. All
 * instances share one static list of visible transforms and one static OnUpdate callback. The
 * first Awake registers that callback with the tick system, and it is removed when the last
 * instance is destroyed. Show adds or removes the element's transform from the list.
 */
using System.Collections.Generic;
using TerraScape.TickSystem;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class UIOverlayBillboardElement : UIOverlayCellElement
    {
        /// <summary>
        /// Keeps the shared callback from being registered more than once.
        /// </summary>
        private static bool activeTickSystem = false;
        private static List<Transform> billboards = new List<Transform>();
        /// <summary>
        /// When this count drops back to zero on destroy, the tick callback is unregistered.
        /// </summary>
        private static int instanceCount;

        private void Awake()
        {
            // Every Awake overwrites the shared camera reference with the current main camera.
            cameraTransform = Camera.main.transform;
            instanceCount++;
            AddToTickSystem();
        }

        private void OnDestroy()
        {
            if (--instanceCount == 0)
                RemoveFromTickSystem();
            billboards.Remove(transform);
        }
        static Transform cameraTransform;
        private static void OnUpdate()
        {
            for (int i = 0; i < billboards.Count; i++)
            {
                billboards[i].LookAt(cameraTransform);
            }
        }

        public override void Show(bool state)
        {
            base.Show(state);
            // Hidden elements leave the list, so OnUpdate stops rotating them.
            if (!state)
            {
                billboards.Remove(transform);
                return;
            }
            billboards.Add(transform);
        }

        public override void Show(bool state, Color color)
        {
            base.Show(state, color);
            if(!state)
            {
                billboards.Remove(transform);
                return;
            }
            billboards.Add(transform);
        }

        private void RemoveFromTickSystem()
        {
            if(activeTickSystem)
            {
                activeTickSystem = false;
                TimeTickSystem.Instance.Remove(TickType.Update, OnUpdate);
            }
        }

        private void AddToTickSystem()
        {
            if(!activeTickSystem)
            {
                activeTickSystem = true;
                TimeTickSystem.Instance.Add(TickType.Update, OnUpdate);
            }
        }
    }
}
