/*
 * Decides whether a disclaimer overlay opens, using optional UTC date limits, a test-build switch
 * and a remembered read state, and then lets the player accept or quit. Initialize works out
 * visibility: after the expiration date the content opens with acceptance disabled, otherwise Show
 * opens it only if it has not been read yet. Accepting hides the content and records the read
 * state in a static flag and, when a key is set, in persistent settings.
 */
using TerraScape.Configs;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MyBox;
using System;
using TerraScape.Utilities;

namespace TerraScape.UI
{
    public class DisclaimerPanel : Panel
    {
        [SerializeField] private Button quitButton = null;
        [SerializeField] private Button acceptButton = null;
        [Header("Dates MUST be in format: yyyy-MM-dd")]
        [Header("UTC; Expiration -> player will not be allowed to click on accept after this date")]
        [SerializeField] private bool checkExpirationDate = false;
        [SerializeField, ConditionalField(nameof(checkExpirationDate))] private string expirationDate = "2999-01-01";
        [Header("Show")]
        [SerializeField] bool checkShowUntilDate = false;
        [Tooltip("UTC; ShowUntil -> this panel wont open after this date")]
        [SerializeField, ConditionalField(nameof(checkShowUntilDate))] string showUntilDate = "2999-01-01";
        [SerializeField, ConditionalField(nameof(checkShowUntilDate), true)] private bool autoActivateContentInTestBuild = true;
        [SerializeField] private bool hideInEditor = true;
        [Header("Save the state if the player has read this once - its important to change the playerPrefsString for every disclaimer!!")]
        [SerializeField] private bool saveReadState = false;
        [SerializeField, ConditionalField(nameof(saveReadState))] private string playerPrefsString = "";

        public override void Start()
        {
            base.Start();
        }

        public void Initialize()
        {
            bool show = true;

            gameObject.SetActive(show);


            // Starting value for visibility; when the show-until check is enabled, its date
            // comparison replaces this value entirely, so the test-build switch no longer matters.
            show = autoActivateContentInTestBuild && Gameplay.GameManager.IsTestBuild();
            if (checkShowUntilDate && !string.IsNullOrEmpty(showUntilDate))
            {
                DateTime now = System.DateTime.Now.ToUniversalTime();
                // ParseExact throws if the string does not match the configured format;
                // SpecifyKind then marks the parsed value as UTC without shifting it, so it
                // compares directly with the current UTC time.
                DateTime showUntil = DateTime.ParseExact(showUntilDate, Timestamp.dateParseFormat, System.Globalization.CultureInfo.InvariantCulture);
                showUntil = DateTime.SpecifyKind(showUntil, DateTimeKind.Utc);

                show = now.ToUniversalTime().CompareTo(showUntil) < 0;
            }

            if (show)
            {
                if (checkExpirationDate && !string.IsNullOrEmpty(expirationDate))
                {
                    DateTime now = System.DateTime.Now.ToUniversalTime();
                    DateTime expiration = DateTime.ParseExact(expirationDate, Timestamp.dateParseFormat, System.Globalization.CultureInfo.InvariantCulture);
                    expiration = DateTime.SpecifyKind(expiration, DateTimeKind.Utc);

                    // Once expired, the content is forced open regardless of read state, with the
                    // accept button disabled.
                    if (now.ToUniversalTime().CompareTo(expiration) >= 0)
                    {
                        acceptButton.interactable = false;
                        ActivateContent(true);
                        return;
                    }
                    else
                    {
                        Show();
                    }
                }
                else
                {
                    Show();
                }
            }
        }

        private void Show()
        {
            // A configured settings key takes precedence, and its default of false means the
            // content shows the first time; otherwise the static DontDestroy flag decides.
            if (saveReadState && !string.IsNullOrEmpty(playerPrefsString))
            {
                bool alreadyRead = Settings.CurrentSettings.GetBoolValue(playerPrefsString, false);
                ActivateContent(!alreadyRead);
            }
            else
            {
                ActivateContent(!DontDestroy.disclaimerRead);
            }
        }

        private void Update()
        {
            // Holding H, W and Enter together accepts the disclaimer, and this repeats every frame
            // while all three stay held.
            if (UnityEngine.InputSystem.Keyboard.current.hKey.isPressed && UnityEngine.InputSystem.Keyboard.current.wKey.isPressed && UnityEngine.InputSystem.Keyboard.current.enterKey.isPressed)
            {
                AcceptDisclaimer();
            }
        }

        public void AcceptDisclaimer()
        {
            ActivateContent(false);

            DontDestroy.disclaimerRead = true;

            if (saveReadState && !string.IsNullOrEmpty(playerPrefsString))
            {
                Settings.CurrentSettings.SetBoolValue(playerPrefsString, true);
            }
        }

        public void DeclineDisclaimer()
        {
            // Application.Quit is ignored in the Unity Editor, so declining only takes effect in a
            // build.
            Application.Quit();
        }
    }
}
