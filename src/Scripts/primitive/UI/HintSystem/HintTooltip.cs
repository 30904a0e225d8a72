/*
 * A hint that, once triggered, shows a localized tooltip at a chosen overlay element and
 * highlights that element. The tooltip text gets the current keybinding of an input action as a
 * parameter. Each lookup first checks PlayerInput.IsGamepad, which picks either the keyboard or
 * the controller set of serialized fields. The binding is given either as a sprite-atlas icon name
 * or, if none is found, as styled display text. Completing the hint removes the highlight and
 * hides the tooltip through the same GlobalHintManager.
 */
using System.Collections.Generic;
using MyBox;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.UI;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.InputSystem;
using PlayerInput = TerraScape.Gameplay.PlayerInput;

namespace TerraScape.HintSystem
{
    public class TooltipHint : Hint
    {
        [Header("Tooltip Event")]
        [SerializeField, Tooltip("This type defines the position from the overlay where the tooltip will appear.")]
        private UIReferenceHelper.UiElementType uiElementType;
        [SerializeField] private string titleLocaID = string.Empty;
        [SerializeField] private string textLocaID = string.Empty;
        [SerializeField] private Sprite optionalSprite;
        [SerializeField] private bool showDontShowToggle;
        
        [SerializeField] private bool tryGetKeyboardKeybindSprites = false;
        [SerializeField] private LocaStyleType keybindsLocaStyle;
        [SerializeField] private string overrideKeyboardTextLocaID = string.Empty;
        [SerializeField, Tooltip("Reference to action that is to be rebound from the UI.")]
        private InputActionReference keyboardActionReference;
        [SerializeField] private InputActionReference controllerActionReference;
        [SerializeField] private InputBinding.DisplayStringOptions displayKeyboardStringOptions;
        [SerializeField] private InputBinding.DisplayStringOptions displayControllerStringOptions;
        /// <summary>
        /// Compared against each binding's id.ToString(). If nothing matches, the lookups return an
        /// empty string.
        /// </summary>
        [SerializeField] private string keyboardBindingId;
        
        [Header("Keybinds")]
        [SerializeField] private bool tryGetControllerKeybindSprites = true;
        [SerializeField] private string overrideControllerTextLocaID = string.Empty;
        [SerializeField] private string controllerBindingId;
        /// <summary>
        /// Used both as the fallback key passed to LocaDB.GetKeyLoca and as a token that is
        /// replaced by its localized text inside Input System display strings.
        /// </summary>
        private string unassignedLocaId = "keybind_unassigned";
        
        /// <summary>
        /// Passed to ShowTooltip on every trigger, so it should be set before the hint fires.
        /// </summary>
        public bool ButtonState { get; set; }
        
        public override void Initialize()
        {
            base.Initialize();
            
            // The subscription is made before onInitializationComplete is raised, so listeners of
            // that event see a hint that already reacts to onTrigger.
            onTrigger += TriggerAction;
            
            onInitializationComplete?.Invoke();
        }

        private void TriggerAction()
        {
            LocaTag[] locaParams = new LocaTag[0];
            string actionIconId = null;

            // The device is read at trigger time, so switching between gamepad and keyboard
            // between triggers switches which fields are used.
            bool tryGetIconSprite = PlayerInput.IsGamepad ? tryGetControllerKeybindSprites : tryGetKeyboardKeybindSprites;
            if (tryGetIconSprite)
            {
                actionIconId = GetBindingSpriteAtlasIcon();
                
                locaParams = new LocaTag[]
                {
                    new LocaTag()
                    {
                        locaID = actionIconId,
                        locaTagType = LocaTagType.action_icon
                    }
                };
            }
            
            // Runs when icon lookup is off, because actionIconId is still null then. It also runs
            // when the icon lookup found no action or no matching binding id. The text is wrapped
            // in a LocaTagStyle so keybindsLocaStyle applies to it.
            if(string.IsNullOrEmpty(actionIconId))
                locaParams = new LocaTag[] { new LocaTagStyle() { locaID = GetBindingDisplay(), locaTagType = LocaTagType.action_icon, locaStyles = new List<LocaStyleType> { keybindsLocaStyle } } };
            
            // An empty per-device override falls back to the shared textLocaID.
            string textLoca = PlayerInput.IsGamepad ? overrideControllerTextLocaID : overrideKeyboardTextLocaID;
            if(string.IsNullOrEmpty(textLoca))
                textLoca = textLocaID;

            // The anchor position is read from the helper's RectTransform at trigger time, so the
            // tooltip follows wherever the element currently sits.
            GlobalHintManager.ShowTooltip(titleLocaID, textLoca, locaParams, GlobalHintManager.GetUIReferenceHelperByType(uiElementType).GetRectTransform.position, hintDirection ,optionalSprite, ButtonState, hideGameMenuWhileActive, showDontShowToggle);
            
            GlobalHintManager.GetUIReferenceHelperByType(uiElementType).CreateHighlight();
        }

        protected override void OnCompleteHint()
        {
            // The highlight is removed before the tooltip is hidden and before the base completion
            // logic runs.
            GlobalHintManager.GetUIReferenceHelperByType(uiElementType).RemoveHighlight();
            
            GlobalHintManager.HideTooltip();
            base.OnCompleteHint();
        }
        
        /// <summary>
        /// Returns readable text for the selected binding, using the same device switch as the icon
        /// lookup. The result is empty when the action reference is missing or no binding has the
        /// configured id.
        /// </summary>
        public string GetBindingDisplay()
        {
            var bindingId = keyboardBindingId;
            var inputAction = keyboardActionReference?.action;
            var displayStringOptions = displayKeyboardStringOptions;

            if (PlayerInput.IsGamepad)
            {
                bindingId = controllerBindingId;
                displayStringOptions = displayControllerStringOptions;
                inputAction = controllerActionReference?.action;
            }
            
            string result = string.Empty;

            string deviceLayoutName;
            string controlPath;

            if (inputAction != null)
            {
                var bindingIndex = inputAction.bindings.IndexOf(x => x.id.ToString() == bindingId);
                
                if (bindingIndex != -1)
                {
                    if (!inputAction.bindings[bindingIndex].isComposite)
                    {
                        // A localized key name wins. Otherwise the Input System display string is
                        // used, with the unassigned token localized and "/ " removed.
                        if (!LocaDB.GetKeyLoca(inputAction.bindings[bindingIndex], unassignedLocaId, out result))
                        {
                            result = inputAction.GetBindingDisplayString(bindingIndex, out deviceLayoutName, out controlPath, displayStringOptions);
                            result = result.Replace(unassignedLocaId, LocaDB.Get(unassignedLocaId, Settings.CurrentSettings.currentLanguage));
                            result = result.Replace("/ ", "");
                        }
                    }
                    else
                    {
                        // A composite's parts sit directly after it in the bindings list, so the
                        // scan stops at the first entry that is not a part. With localized parts
                        // W, A, S and D, the result is "W/A/S/D".
                        for (int i = bindingIndex + 1; i < inputAction.bindings.Count; i++)
                        {
                            if (!inputAction.bindings[i].isPartOfComposite)
                                break;
                            
                            if (!string.IsNullOrEmpty(result))
                                result += "/";

                            string bindingLoca;
                            if (LocaDB.GetKeyLoca(inputAction.bindings[i], unassignedLocaId, out bindingLoca))
                            {
                                result += bindingLoca;
                            }
                            else
                            {
                                // If any part has no localized name, the text built so far is
                                // replaced by the display string of the whole composite, and the
                                // scan ends.
                                result = inputAction.GetBindingDisplayString(bindingIndex, out deviceLayoutName, out controlPath, displayStringOptions);
                                result = result.Replace(unassignedLocaId, LocaDB.Get(unassignedLocaId, Settings.CurrentSettings.currentLanguage));
                                result = result.Replace("/ ", "");
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the icon id passed as the action_icon parameter. When no sprite exists, it falls
        /// back to localized or display text instead. An empty return makes TriggerAction switch to
        /// the styled text form.
        /// </summary>
        private string GetBindingSpriteAtlasIcon()
        {
            string iconName = string.Empty;

            var inputAction = keyboardActionReference?.action;
            var bindingId =  keyboardBindingId;
            var displayStringOptions = displayKeyboardStringOptions;

            if (PlayerInput.IsGamepad)
            {
                bindingId = controllerBindingId;
                displayStringOptions = displayControllerStringOptions;
                inputAction = controllerActionReference?.action;
            }
            
            string deviceLayoutName;
            string controlPath;
            
            int i = 0;
            
            if (inputAction != null)
            {
                var bindingIndex = inputAction.bindings.IndexOf(x => x.id.ToString() == bindingId);

                if (bindingIndex != -1)
                {
                    if (!inputAction.bindings[bindingIndex].isComposite)
                    {
                        // effectivePath reflects a runtime override if one exists, so a rebound
                        // key maps to its new sprite.
                        iconName = InputIconsManager.GetInputActionSpriteData(inputAction.bindings[bindingIndex].effectivePath);

                        if (string.IsNullOrEmpty(iconName))
                        {
                            if (!LocaDB.GetKeyLoca(inputAction.bindings[bindingIndex], unassignedLocaId, out iconName))
                            {
                                iconName = inputAction.GetBindingDisplayString(bindingIndex, out deviceLayoutName, out controlPath, displayStringOptions);
                                iconName = iconName.Replace(unassignedLocaId, LocaDB.Get(unassignedLocaId, Settings.CurrentSettings.currentLanguage));
                                iconName = iconName.Replace("/ ", "");
                            }
                        }
                    }
                    else
                    {
                        // Each part contributes a sprite name or text, joined with "/". Icons and
                        // text can be mixed within one composite.
                        for (int j = bindingIndex + 1; j < inputAction.bindings.Count; j++)
                        {
                            if (!inputAction.bindings[j].isPartOfComposite)
                                break;

                            if (!string.IsNullOrEmpty(iconName))
                                iconName += "/";

                            inputAction.GetBindingDisplayString(j, out deviceLayoutName, out controlPath, displayStringOptions);

                            // The sprite is looked up by the part's path.
                            string bindingDisplayString = InputIconsManager.GetInputActionSpriteData(inputAction.bindings[j].path);

                            if (!string.IsNullOrEmpty(bindingDisplayString))
                            {
                                iconName += bindingDisplayString;
                            }
                            else
                            {
                                // If no sprite is found, the part's path is used as a localization
                                // key, with english passed as the last argument. An empty result
                                // drops to the part's own display string, cleaned the same way as
                                // above.
                                bindingDisplayString = LocaDB.Get(inputAction.bindings[j].path, Settings.CurrentSettings.currentLanguage, null, Settings.LocaLanguage.english);
                                
                                if (string.IsNullOrEmpty(bindingDisplayString))
                                {
                                    bindingDisplayString = inputAction.GetBindingDisplayString(j, out deviceLayoutName, out controlPath, displayStringOptions);
                                    bindingDisplayString = bindingDisplayString.Replace(unassignedLocaId, LocaDB.Get(unassignedLocaId, Settings.CurrentSettings.currentLanguage));
                                    bindingDisplayString = bindingDisplayString.Replace("/ ", "");
                                }

                                iconName += bindingDisplayString;
                            }
                        }
                    }
                }
            }
            
            return iconName;
        }
    }
}
