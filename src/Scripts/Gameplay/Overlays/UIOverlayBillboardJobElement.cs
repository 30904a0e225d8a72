/*
 * A cell element that registers its transform with BillboardJobManager while it is shown and
 * removes it when it is hidden.
 */
using TerraScape.Optimizations;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class UIOverlayBillboardJobElement : UIOverlayCellElement
    {
        /// <summary>
        /// True while the transform is registered, which keeps AddElement and RemoveElement
        /// strictly paired with no double add or remove.
        /// </summary>
        private bool activejob;
        /// <summary>
        /// The base Show(state, index) and Show(state, color, childIndex) overloads route through
        /// these two overrides, so every way of showing or hiding also updates the registration.
        /// </summary>
        public override void Show(bool state)
        {
            base.Show(state);
            if(!state)
            {
                RemoveJob();
                return;
            }
            AddJob();
        }

        public override void Show(bool state, Color color)
        {
            base.Show(state, color);
            if(!state)
            {
                RemoveJob();
                return;
            }
            AddJob();
        }

        private void RemoveJob()
        {
            if(activejob)
            {
                activejob = false;
                BillboardJobManager.RemoveElement(transform);
            }
        }

        private void AddJob()
        {
            if(!activejob)
            {
                activejob = true;
                BillboardJobManager.AddElement(transform);
            }
        }
    }
}
