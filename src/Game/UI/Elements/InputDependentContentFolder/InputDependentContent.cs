/*
 * Shows, enables or tints lists of referenced UI objects from one boolean supplied by a subclass,
 * optionally inverted. Start snapshots the original colors of the tint targets.
 * ShowAndEnableContent later restores those colors by index when showing, or applies the tint
 * colors when hiding. Start must therefore have run before the first call with show true.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public abstract class InputDependentContent : MonoBehaviour
    {
        [Header(
            "The GameObject with this component toggles the state of other GameObjects (referenced here):" +
            "\nIf this component is active, the referenced objects will be set active/enabled " +
            "and not-active/disabled if this is not active.")]
        [Space(10)]
        [SerializeField, Tooltip("They are set active/not active")]
        private List<GameObject> gameObjects = new List<GameObject>();

        [SerializeField, Tooltip("They are en/disabled")]
        private List<UnityEngine.UI.Selectable>      selectables = new List<UnityEngine.UI.Selectable>();

        [SerializeField, Tooltip("They are tunr on/off")]
        private List<Toggle> toggles = new List<Toggle>();

        [SerializeField]  private List<TextMeshProUGUI> tintableTmpTexts = new List<TextMeshProUGUI>();
        [SerializeField]  private List<Image>           tintableImages   = new List<Image>();
        [SerializeField]  private Color                 tintTmpColor;
        [SerializeField]  private Color                 tintImageColor;
        [SerializeField, Tooltip("If checked, it does activate/enable the referenced objects if this is DISabled")]
        private bool                    inverted;

        /// <summary>
        /// Original colors, parallel by index to tintableTmpTexts and tintableImages; filled in
        /// Start.
        /// </summary>
        private List<Color> previousTmpTextColors = new List<Color>();
        private List<Color> previousImageColors = new List<Color>();

        protected virtual void Awake()
        {
            
        }

        protected virtual void Start()
        {
            // Captured only while the list is empty, so repeated calls keep the first snapshot
            // rather than recording already tinted colors.
            if (this.previousTmpTextColors.Count == 0)
            {
                for (int i = 0; i < this.tintableTmpTexts.Count; i++)
                {
                    previousTmpTextColors.Insert(i, this.tintableTmpTexts[i].color);
                }
            }

            if (this.previousImageColors.Count == 0)
            {
                for (int i = 0; i < this.tintableImages.Count; i++)
                {
                    previousImageColors.Insert(i, this.tintableImages[i].color);
                }
            }
        }

        protected virtual void ShowAndEnableContent(bool show = true)
        {
            // With inverted set, show true hides content and false shows it; e.g. a checked box
            // (true) deactivates the objects.
            if (this.inverted)
            {
                show = !show;
            }

            for (int i = 0; i < this.gameObjects.Count; i++)
            {
                if (this.gameObjects[i] != null)
                {
                    this.gameObjects[i].SetActive(show);
                }
            }

            for (int i = 0; i < this.selectables.Count; i++)
            {
                if (this.selectables[i] != null)
                {
                    this.selectables[i].interactable = show;
                }
            }

            for (int i = 0; i < this.toggles.Count; i++)
            {
                if (this.toggles[i] != null)
                {
                    // Setting isOn on a Toggle fires its onValueChanged, so dependent toggles can
                    // cascade into their own listeners.
                    this.toggles[i].isOn = show;
                    
                }
            }

            for (int i = 0; i < this.tintableTmpTexts.Count; i++)
            {
                TextMeshProUGUI currentTmp = this.tintableTmpTexts[i];
                // Index i must exist in previousTmpTextColors, which holds one entry per text as
                // of Start; texts added to the list later have no saved color.
                if (show)
                {
                    currentTmp.color = this.previousTmpTextColors[i];;
                }
                else
                {
                    currentTmp.color = this.tintTmpColor;
                }
            }

            for (int i = 0; i < this.tintableImages.Count; i++)
            {
                Image currentImage = this.tintableImages[i];
                // Hiding overwrites the color with tintImageColor; showing restores the Start
                // snapshot, not whatever color the image had just before.
                if (show)
                {
                    currentImage.color = this.previousImageColors[i];
                }
                else
                {
                    currentImage.color = this.tintImageColor;
                }
            }
        }
    }
}
