/*
 * Shows one shared modal dialog in three layouts (yes/no, text input, ok) and reports the pressed
 * button and the input field's text to a caller-supplied callback. Each ShowXxxDialog overload
 * goes through ShowDialog(DialogType, ...), which sets button and input visibility, writes default
 * labels, stores the callback and then calls ShowDialog(bool). The wrappers then overwrite the
 * default button labels. The button listeners wired in Start route every click through OnClick.
 * The panel-state hooks lock the map camera while the dialog state is active and unlock it on
 * exit.
 */
using System;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Map;
using TMPro;
using UnityEngine;
using UnityEngine.UI;



namespace TerraScape.UI {
    public class DialogPanel : Panel, IUiPanelState
    {
        /// <summary>
        /// Falls back to a scene search only when no instance has registered itself in Awake, or
        /// after it was cleared in OnDestroy.
        /// </summary>
        public static DialogPanel Instance
        {
            get
            {
                if (instance == null)
                    instance = FindObjectOfType<DialogPanel>();
                return instance;
            }
        }

        [SerializeField] private bool hideOnButtonSelect = true;
        [SerializeField] private TMPLocalization heading;
        [SerializeField] private TMPLocalization text;
        [SerializeField] private TMPLocalization negative;
        [SerializeField] private TMPLocalization positive;
        [SerializeField] private TMPLocalization okay;
        [SerializeField] private Transform inputContainer;
        [SerializeField] private InputFieldExtended inputField;
        [SerializeField] private Button negativeButton;
        [SerializeField] private Button positiveButton;
        [SerializeField] private Button okButton;
        [SerializeField] private UnityEngine.Events.UnityEvent onButtonSelect;
        [SerializeField] private DialogType type;
        [SerializeField] private string yesLoca = "ui_yes";
        [SerializeField] private string noLoca = "ui_no";
        [SerializeField] private string okLoca = "ui_okay";

        private HexMapCameraLocker cameraLocker = new HexMapCameraLocker();
        private Action<DialogOption, string> callback;
        private static DialogPanel instance;
        private SelectableGroup[] selectableGroups;


        public void Awake()
        {
            instance = this;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            instance = null;
        }

        /// <summary>
        /// Runs in the editor, so the serialized type previews the matching buttons without
        /// entering play mode.
        /// </summary>
        void OnValidate()
        {
            UpdateButtonVisibility(type);
        }

        public override void Start()
        {
            base.Start();

            negativeButton.onClick.AddListener(() => { OnClick(DialogOption.Negative); });
            positiveButton.onClick.AddListener(() => { OnClick(DialogOption.Positive); });
            okButton.onClick.AddListener(() => { OnClick(DialogOption.Ok); });
        }

        /// <summary>
        /// The overrides must be applied after ShowDialog, because ShowDialog resets all three
        /// button labels to the yesLoca, noLoca and okLoca defaults.
        /// </summary>
        public void ShowYesNoDialog(string headingLoca, string textLoca, string overrideNegativeLoca, string overridePositiveLoca, Action<DialogOption, string> callback = null, bool show = true)
        {
            ShowDialog(DialogType.YesNo, headingLoca, textLoca, callback, show);
            negative.SetLoca(overrideNegativeLoca);
            positive.SetLoca(overridePositiveLoca);
        }

        public void ShowInputDialog(string headingLoca, string textLoca, string overrideNegativeLoca, string overridePositiveLoca, Action<DialogOption, string> callback = null, bool show = true, string inputText = "")
        {
            ShowDialog(DialogType.Input, headingLoca, textLoca, callback, show, inputText);
            negative.SetLoca(overrideNegativeLoca);
            positive.SetLoca(overridePositiveLoca);
        }

        public void ShowOkDialog(string headingLoca, string textLoca, string overrideOkLoca, Action<DialogOption, string> callback = null, bool show = true)
        {
            ShowDialog(DialogType.Ok, headingLoca, textLoca, callback, show);
            okay.SetLoca(overrideOkLoca);
        }

        /// <summary>
        /// The order is visibility, input state, labels, callback, then show, so navigation is
        /// built in ShowDialog(bool) only once the active buttons are final. The callback replaces
        /// any earlier one, and a null callback means clicks only hide the panel and raise
        /// onButtonSelect.
        /// </summary>
        public void ShowDialog(DialogType type, string headingLoca, string textLoca, Action<DialogOption, string> callback = null, bool show = true, string inputText = "")
        {
            UpdateButtonVisibility(type);
            UpdateInputField(type, inputText);

            negative.SetLoca(noLoca);
            positive.SetLoca(yesLoca);
            okay.SetLoca(okLoca);

            heading.SetLoca(headingLoca);
            text.SetLoca(textLoca);

            this.callback = callback;
            ShowDialog(show);
        }

        void UpdateButtonVisibility(DialogType type)
        {
            negativeButton.gameObject.SetActive(type == DialogType.Input || type == DialogType.YesNo);
            positiveButton.gameObject.SetActive(type == DialogType.Input || type == DialogType.YesNo);
            okButton.gameObject.SetActive(type == DialogType.Ok);
        }

        /// <summary>
        /// Listeners are removed on every call so repeated input dialogs do not stack
        /// ValidateInputButton subscriptions. For non-input types none are added again.
        /// </summary>
        void UpdateInputField(DialogType type, string text = "")
        {
            inputField.text = text;
            inputField.onValueChanged.RemoveAllListeners();

            inputContainer.gameObject.SetActive(type == DialogType.Input);
            inputField.gameObject.SetActive(type == DialogType.Input);

            // For Input dialogs, Positive starts disabled when the preset text is empty. For
            // example, ShowInputDialog with inputText "" keeps it greyed until the user types.
            // Other types always leave it enabled.
            positiveButton.interactable = type != DialogType.Input ||  string.IsNullOrEmpty(text) == false;

            if (type == DialogType.Input)
            {
                inputField.onValueChanged.AddListener(ValidateInputButton);
            }
            
        }

        private void ValidateInputButton(string value)
        {
            positiveButton.interactable = string.IsNullOrEmpty(value) == false;
        }

        public void ShowDialog(bool show = true)
        {
            GenerateExplicitNavigation();
            ActivateContent(show);
        }

        /// <summary>
        /// The callback receives inputField.text even for yes/no and ok dialogs, where ShowDialog
        /// has reset that text to its inputText argument, "" by default. The callback is not
        /// cleared, so it stays in place until the next ShowDialog.
        /// </summary>
        void OnClick(DialogOption option)
        {
            if (hideOnButtonSelect)
                ActivateContent(false);
            callback?.Invoke(option, inputField.text);
            onButtonSelect?.Invoke();

        }

        /// <summary>
        /// Ok is active only for Ok dialogs, so every other type starts selection on the negative
        /// button.
        /// </summary>
        public override GameObject GetFirstSelection()
        {
            if (okButton.gameObject.activeSelf == true)
                return okButton.gameObject;
            return negativeButton.gameObject;
        }

        /// <summary>
        /// Navigation is skipped entirely while no game is running. The two groups, the input field
        /// above the button row, are created once and reused. The navigation itself is generated
        /// again on every show.
        /// </summary>
        private void GenerateExplicitNavigation()
        {

            if (Game.currentGame == null)
                return;

            if (selectableGroups == null)
            {
                selectableGroups = new SelectableGroup[2];
                selectableGroups[0] = new SelectableGroup(inputField);
                selectableGroups[1] = new SelectableGroup(new UnityEngine.UI.Selectable[] { negativeButton, okButton, positiveButton });
            }


            NavigationCreator.GenerateVerticalNavigationValidated(ref selectableGroups, NavigationValidator.Default);

        }

        public void OnStateEnter()
        {
            cameraLocker.Lock();
        }

        public void OnStateUpdate()
        {

        }

        public void OnstateExit()
        {
            cameraLocker.Unlock();
        }
    }

}
