/*
 * Quest objective configured on a prefab, shown in the main-menu quest panel, the in-game
 * objective panel, or both. CanCreateEvent allows creation based on completion state, on the
 * previous quest being completed, and on every ICanCreateGameEvent component on the same object.
 * Completing a quest copies its progress into the follow-up quest's objective data and then
 * creates that quest dynamically. Quest chains are walked through previousQuestID and
 * followUpQuestID by loading each quest's prefab from the objectives configuration.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using static TerraScape.Configs.Objectives;
using TerraScape.GameEvents;
using TerraScape.UI;
using UnityEngine;


namespace TerraScape.Objectives
{
    public class QuestObjective : MetaObjective
    {

        [Header("Quest Config")]
        [SerializeField]
        [Tooltip("Main Menu")]
        private bool showInQuestMenu = true;

        [SerializeField]
        [Tooltip("Used for checking if the previous quest is completed.")]
        private string previousQuestID = string.Empty;

        [SerializeField]
        [Tooltip("When completing this quest it will dynamically create the follow up quest and set the current progress.")]
        private string followUpQuestID = string.Empty;

        [SerializeField]
        private bool validateInMainMenu;

        [SerializeField]
        [Tooltip("Ingame")]
        private bool showInObjectivePanel;

        [SerializeField]
        private Sprite icon;
        public Sprite Icon { get => icon; }

        [SerializeField]
        private int orderNumber;
        /// <summary>
        /// A completed quest reports 100 whatever order number is configured.
        /// </summary>
        public int OrderNumber
        {
            get
            {
                if(this.GameEventState == GameEventState.Completed)
                {
                    return 100;
                }
                return orderNumber;
            }
        }
        public string PreviousQuestID { get => previousQuestID; }

        public string FollowUpQuestId { get => followUpQuestID; }

        public override void Initialize()
        {

            this.CreateDisplayObjective = true;
            this.GetIcon = icon;

            base.Initialize();
        }

        public override void OnComplete()
        {
            base.OnComplete();
            // Progress is written into the follow-up's objective data before that quest is
            // created, so the new quest starts from this quest's progress.
            if (followUpQuestID != string.Empty)
            {
                GlobalObjectiveManager.GetObjectiveData(followUpQuestID, this.objectiveType).progress = GetProgress;
                GlobalObjectiveManager.CreateDynamicObjective(followUpQuestID);
            }

            if (uiObjective != null)
            {
                uiObjective.ForceUpdate();
            }
        }

        /// <summary>
        /// When both flags hold and both panels exist, base.CreateUiElement runs twice, once for
        /// each panel.
        /// </summary>
        protected override void CreateUiElement()
        {
            if (showInQuestMenu && QuestPanel.Instance)
            {
                base.CreateUiElement();
            }

            if (showInObjectivePanel && UI.UiManager.TryGetPanel(out ObjectivePanel objectivePanel))
            {
                base.CreateUiElement();
            }
        }

        /// <summary>
        /// A completed quest is created again only in the main menu, and only if it is shown in the
        /// quest menu. Otherwise it needs an empty or completed previous quest and passing
        /// component checks; this test is the same in and out of the main menu.
        /// </summary>
        public override bool CanCreateEvent()
        {

            if (GlobalObjectiveManager.IsObjectiveCompleted(ID, objectiveType))
            {

                if (GlobalObjectiveManager.IsMainMenu && showInQuestMenu)
                {
                    return true;
                }

                return false;
            }

            if(GlobalObjectiveManager.IsMainMenu && validateInMainMenu)
            {
                return (previousQuestID == string.Empty || GlobalObjectiveManager.IsObjectiveCompleted(previousQuestID, objectiveType)) &&
                CheckQuestConditions();
            }

            return (previousQuestID == string.Empty || GlobalObjectiveManager.IsObjectiveCompleted(previousQuestID, objectiveType)) &&
            CheckQuestConditions();
        }

        /// <summary>
        /// In the main menu, ObjectiveCounter subclasses are skipped instead of checked. The
        /// exception is a quest that is neither shown in nor validated in the quest menu, where
        /// such a component fails the check outright. Any other component returning false fails the
        /// whole check.
        /// </summary>
        private bool CheckQuestConditions()
        {

            ICanCreateGameEvent[] components = GetComponents<ICanCreateGameEvent>();

            for (int i = 0; i < components.Length; i++)
            {
                var component = components[i];
                if (GlobalObjectiveManager.IsMainMenu && component.GetType().IsSubclassOf(typeof(ObjectiveCounter)))
                {
                    if (!this.showInQuestMenu && !this.validateInMainMenu)
                    {
                        return false;
                    }
                    continue;
                }

                if (!component.CanCreate())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// First walks back to the start of the chain, then follows followUpQuestID forward, adding
        /// each quest until one has an empty follow-up ID. Example: A→B→C called on B returns [A,
        /// B, C]. Each quest is loaded from its configured prefab, except the start quest when it
        /// has no previous ID, which is this instance.
        /// </summary>
        public List<QuestObjective> GetQuestChain()
        {
            List<QuestObjective> chainQuestObjectives = new List<QuestObjective>();

            QuestObjective firstInChain = GetFirstQuestObjectiveInChain();
            chainQuestObjectives.Add(firstInChain);

            string chainQuestId = firstInChain.followUpQuestID;
            while (chainQuestId != string.Empty || chainQuestId != "")
            {
                firstInChain = GetQuestFromDB(chainQuestId);
                chainQuestId = firstInChain.followUpQuestID;

                chainQuestObjectives.Add(firstInChain);
            }

            return chainQuestObjectives;
        }

        private QuestObjective GetFirstQuestObjectiveInChain()
        {
            string chainQuestId = previousQuestID;
            QuestObjective firstInChain = this;

            while (chainQuestId != string.Empty || chainQuestId != "")
            {
                firstInChain = GetQuestFromDB(chainQuestId);
                chainQuestId = firstInChain.previousQuestID;
            }

            return firstInChain;
        }

        /// <summary>
        /// Casts the prefab's BaseObjective to QuestObjective, so the ID has to name a quest
        /// objective setting.
        /// </summary>
        private QuestObjective GetQuestFromDB(string id)
        {
            var setting = Configs.Configurations._configs.objectives.GetSettingByID(id);
            return (QuestObjective)setting.GetPrefab.GetComponent<BaseObjective>();
        }
    }
}
