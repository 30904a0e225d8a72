/*
 * Forces a layout rebuild of a list of RectTransforms. It does this when the object is enabled,
 * when Set is called on an active object, or on request through Rebuild, which can wait for the
 * end of the frame. The private rebuild flag and the once option together decide whether later
 * enables rebuild again.
 */
using System.Collections;
using UnityEngine;
using TerraScape.Utilities;

namespace TerraScape.UI
{
    public class RebuildOnEnable : MonoBehaviour
    {
        [SerializeField] private RectTransform[] rectTransforms;
        
        [SerializeField] private bool once = true;             //rebuild only once
        [SerializeField] private bool atEndOfFrame = true;     //rebuild at end of frame

        private bool rebuild = true;

        /// <summary>
        /// Replaces the whole configuration. If the object is active in the hierarchy, it rebuilds
        /// at once, without waiting for the end of the frame. Passing rebuild true re-arms the next
        /// OnEnable.
        /// </summary>
        public void Set(bool once, bool atEndOfFrame, bool rebuild, RectTransform[] rectTransforms)
        {
            this.once = once;
            this.atEndOfFrame = atEndOfFrame;
            this.rectTransforms = rectTransforms;
            this.rebuild = rebuild;

            if (gameObject.activeInHierarchy)
            {
                Rebuild_Internal();
            }
        }

        private void OnEnable()
        {
            if (!rebuild)
            {
                return;
            }
            
            // With once set, the first enable clears the flag, so every later enable returns early
            // until Set re-arms it.
            if (once)
            {
                rebuild = false;
            }
            
            Rebuild_Internal();
        }

        public void Rebuild()
        {
            // A coroutine is started only when the object itself is active; otherwise the rebuild
            // runs right away.
            if (atEndOfFrame && gameObject.activeSelf)
            {
                StartCoroutine(RebuildAtEndOfFrame());
            }
            else
            {
                Rebuild_Internal();
            }
        }

        private IEnumerator RebuildAtEndOfFrame()
        {
            yield return new WaitForEndOfFrame();
            Rebuild_Internal();
        }
        
        private void Rebuild_Internal()
        {
            Helper.ForceRebuildLayouts(rectTransforms);
        }
    }
}
