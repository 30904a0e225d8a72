/*
 * Marks a UI element with a type and rect so the global hint manager can find it, and can outline
 * a child object while a hint points at it. On Start it hides its own Image and records itself as
 * the referenced object. It also subscribes so that each time scenes finish loading it adds itself
 * to the hint manager. CreateHighlight finds the child by path under that object and adds a yellow
 * Outline, which RemoveHighlight destroys. FindObject resolves certain element types to a panel
 * found in the scene.
 */
using MyBox;
using TerraScape.Gameplay;
using TerraScape.UI;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.HintSystem
{
    public class UIReferenceHelper : MonoBehaviour
    {
        [SerializeField] private UiElementType elementType;
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private HighlightStyle highlightStyle;
        /// <summary>
        /// Shown in the inspector only when the style is Outline.
        /// </summary>
        [SerializeField, ConditionalField(nameof(highlightStyle), inverse: false, HighlightStyle.Outline)]
        private string highlightedObjectPath = string.Empty;

        /// <summary>
        /// Root for the highlight path lookup, set to this component in Initialize and replaced by
        /// FindObject's result when that runs. The cast in CreateDynamicOutline requires the stored
        /// object to be a MonoBehaviour.
        /// </summary>
        private Object referencedSceneObject;
        private Outline outlineHighlight;

        public RectTransform GetRectTransform => rectTransform;
        public UiElementType GetUiElementType => elementType;
        
        private void Start()
        {
            Initialize();
        }

        private void Initialize()
        {
            // The helper is added to the hint manager on every scenes-loaded event while
            // subscribed, not at Start itself.
            SceneLoader.onScenesLoaded += AddToHintManager;
            
            referencedSceneObject = this;
            
            // The Image component stays on the object but stops rendering.
            DisableImage();
        }

        private void AddToHintManager()
        {
            GlobalHintManager.AddUiReferenceHelper(this);
        }

        private void OnDestroy()
        {
            SceneLoader.onScenesLoaded -= AddToHintManager;
        }

        public void CreateHighlight()
        {
            if (highlightStyle == HighlightStyle.None)
                return;

            if (highlightStyle == HighlightStyle.Outline)
                CreateDynamicOutline();
        }

        private void CreateDynamicOutline()
        {
            // An empty path or missing root ends with no message; a path that does not resolve
            // logs an error.
            if (string.IsNullOrEmpty(highlightedObjectPath))
                return;

            if (referencedSceneObject == null)
            {
                return;
            }
            
            Transform highlightedObject = null;
            string highlightedObjectLocator = string.Empty;
            
            highlightedObjectLocator = highlightedObjectPath;
            // Transform.Find takes a slash-separated path relative to this transform, so
            // "Frame/Icon" finds the Icon child of a Frame child.
            highlightedObject = ((MonoBehaviour)referencedSceneObject).transform.Find(highlightedObjectLocator);

            if (highlightedObject == null)
            {
                Debug.LogError($"Highlighted Object Path: {highlightedObjectLocator} was not found!");
                return;
            }

            // Only the latest Outline is stored, so a second CreateHighlight before
            // RemoveHighlight leaves the earlier one on its object.
            outlineHighlight = highlightedObject.gameObject.AddComponent<Outline>();
            outlineHighlight.effectColor = Color.yellow;
            // Draws the outline 3 units right and 3 units down from the graphic.
            outlineHighlight.effectDistance = new Vector2(3f, -3f);
        }

        public void RemoveHighlight()
        {
            // Removes only the Outline component; the highlighted object stays.
            if(outlineHighlight != null)
                Destroy(outlineHighlight);
        }
        
        private void DisableImage()
        {
            Image image = GetComponent<Image>();
            
            if(image != null)
                image.enabled = false;
        }

        /// <summary>
        /// DrawCount and DeckProgress both resolve to the DeckButtonPanel, and the true argument
        /// includes inactive objects. Other types return null and leave the stored reference
        /// unchanged.
        /// </summary>
        private Object FindObject()
        {
            switch (elementType)
            {
                case UiElementType.DrawCount:
                    return referencedSceneObject = FindObjectOfType<DeckButtonPanel>(true);

                case UiElementType.DeckSelection:
                    return referencedSceneObject = FindObjectOfType<DeckSelectionPanel>(true);

                case UiElementType.DeckProgress:
                    return referencedSceneObject = FindObjectOfType<DeckButtonPanel>(true);

                case UiElementType.KeepUpgrade:
                    return referencedSceneObject = FindObjectOfType<KeepButtonPanel>(true);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Values are not in declaration order (ChallengeMode2 is 13, PreviewMode2 is 14); Unity
        /// serializes enums by number, so existing values must keep their numbers.
        /// </summary>
        public enum UiElementType
        {
            DefaultCenter = 0,
            RightTopCorner = 1,
            LeftTopCorner = 2,
            AnyGameMode = 3,
            ChallengeMode = 4,
            ChallengeMode2 = 13,
            ScapeMode = 5,
            PreviewMode = 6,
            PreviewMode2 = 14,
            DrawCount = 7,
            DeckSelection = 8,
            DeckProgress = 9,
            KeepUpgrade = 10,
            MapGoal = 11,
            PlayerInput = 12,
            Stats = 15,
            ButtonsRight = 16,
        }
        
        public enum HighlightStyle
        {
            None = 0,
            Outline = 1
        }
    }
}
