/*
 * Pairs a localized text with an image, and rebuilds the listed layout transforms after startup
 * and after each text change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using TerraScape.Loca;
using TerraScape.Utilities;

namespace TerraScape.UI
{
    public class SimpleTextAndImage : MonoBehaviour
    {
        [SerializeField] private TMPLocalization locatext;
        [SerializeField] private Image image;

        [Header("Layout")]
        [SerializeField, Tooltip("Will be rebuild in this exact order!")] 
        protected List<RectTransform> forcedRebuildTransforms = new List<RectTransform>();

        /// <summary>
        /// The first rebuild runs in Start, so the initial layout is computed once the references
        /// are in place.
        /// </summary>
        private void Start()
        {
            RebuildLayout();
        }

        /// <summary>
        /// The rebuild waits until the end of the frame so the new text is in place first. It is
        /// scheduled only when the object is active in the hierarchy, because a coroutine can't run
        /// otherwise. Inactive objects keep the new text without a rebuild.
        /// </summary>
        public void SetLoca(string locaId)
        {
            if (locatext != null)
            {
                locatext.SetLoca(locaId);   

                if(gameObject.activeInHierarchy)
                    StartCoroutine(RebuildLayoutAtEndOfFrameCoroutine());
            }
        }

        public void SetImage(Sprite sprite)
        {
            if (image != null)
            {
                image.sprite = sprite;
            }
        }
        
        private IEnumerator RebuildLayoutAtEndOfFrameCoroutine()
        {
            yield return new WaitForEndOfFrame();
            RebuildLayout();
        }
        
        /// <summary>
        /// The list is passed as it stands, so the order in the inspector is the order of the
        /// rebuilds.
        /// </summary>
        protected void RebuildLayout()
        {
            Helper.ForceRebuildLayouts(forcedRebuildTransforms);
        }
    }
}
