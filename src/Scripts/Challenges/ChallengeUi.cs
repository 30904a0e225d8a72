/*
 * Sets up three panels for working with challenge files. GenerateChallengePanel invokes its open
 * callback each time it is shown and blocks keyboard actions while its content is active.
 * Selecting generate hides the panel and hands a new, empty ChallengeData to the generate
 * callback. The load and save panels reuse the map panels but point them at the challenge
 * directory and file suffix. Initialize must run before the callbacks can fire.
 */
using System;
using UnityEngine;
using TerraScape.Map.Editor;
using TerraScape.Utilities;
using UnityEngine.UI;
using TerraScape.Loca;
using TerraScape.Configs;
using TerraScape.Map;
using TerraScape.Gameplay;
using TerraScape.UI;
using TerraScape.Saving;
using TerraScape.Settings;

namespace TerraScape.Challenges
{
    public class GenerateChallengePanel : Panel
    {
        public Action<ChallengeData, Action> onGenerate;
        Action onOpen;
		DialogPanel dialogPanel;
		public void ActivateContent(bool activate)
		{
            base.ActivateContent(activate, null, true);
            if (activate)
			{
                onOpen?.Invoke();
			}
            // This follows the activate flag, so keyboard actions are turned off when the panel is
            // shown and turned back on when it is hidden.
            CurrentSettings.keyboardActionsDisabled = activate;
		}
        public void Initialize(DialogPanel dialogPanel, Action<ChallengeData, Action> onGenerate = null, Action onOpen = null)
		{
			this.dialogPanel = dialogPanel;
            this.onGenerate = onGenerate;
            this.onOpen = onOpen;
		}

        public void SelectGenerate()
		{
            ActivateContent(false);
            // The panel is hidden first. The callback then receives a fresh ChallengeData and no
            // completion action.
            onGenerate?.Invoke(new ChallengeData(), null);
		}
    }

    public class LoadChallengePanel : LoadMapPanel
    {
        public override void Start()
        {
            base.Start();
            
            // These are set after base.Start has run, so they are the values the panel holds once
            // Start finishes.
            directoryPath = ChallengeData.projectDirectoryPath;
            saveAppendix = ChallengeData.saveAppendix;
        }
    }
    public class SaveChallengePanel : SaveMapPanel
    {
        public override void Start()
        {
            base.Start();
            directoryPath = ChallengeData.projectDirectoryPath;
            saveAppendix = ChallengeData.saveAppendix;
        }
    }
}
