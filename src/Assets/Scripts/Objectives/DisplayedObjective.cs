/*
 * Adds UI and localized text to an objective. After base initialization, a non-hidden objective
 * with CreateDisplayObjective set gets a UI element chosen by its ObjectiveType, and that element
 * is initialized with this objective. Title and description are looked up in LocaDB for the
 * current language, then passed through InsertText, which fills placeholders according to the
 * ReplacementType set for each text. The sorting position maps the four fixed slots to 0 to 3,
 * while Custom uses a free index.
 */
using System.Collections.Generic;
using TerraScape.Audio;
using TerraScape.Loca;
using MyBox;
using TerraScape.Configs;
using static TerraScape.Configs.Objectives;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.Serialization;

namespace TerraScape.Objectives
{
    public abstract class DisplayedObjective : BaseObjective
    {
        public enum SortingPosition
        {
            First, 
            Second, 
            Third, 
            Fourth,
            /// <summary>
            /// Custom is the only value that makes SortingIndex read the serialized sortingIndex
            /// field.
            /// </summary>
            Custom = 99
        }
        
        public enum ReplacementType
        {
            /// <summary>
            /// None leaves the text as is. RequiredAmount and Loca replace the custom tag with the
            /// counter's required amount or with another loca string. Auto fills dynamic tags from
            /// the counter.
            /// </summary>
            None, RequiredAmount, Loca, Auto
        }
        
        [SerializeField, ConditionalField("sortingPosition", false, SortingPosition.Custom)] private int sortingIndex = -1;
        [Header("UI"), SerializeField, ConditionalField("customUiPrefab", true)] protected ObjectiveIconType objectiveIconType;
        [SerializeField] private GameObject customUiPrefab;
        [SerializeField] private GameObject customMainMenuUiPrefab;
        [SerializeField] private SortingPosition sortingPosition;
        [Header("Loca")]
        [SerializeField] protected string titleID = string.Empty; 
        [SerializeField, ConditionalField("titleReplacement", false, ReplacementType.Loca)] private string dynamicTitleLocaID = string.Empty;
        [SerializeField] private ReplacementType titleReplacement;
        [FormerlySerializedAs("locaID"), SerializeField] protected string descriptionID = string.Empty; 
        [SerializeField, ConditionalField("descriptionReplacement", false, ReplacementType.Loca)] private string dynamicDesciptionLocaID = string.Empty;
        [SerializeField] private ReplacementType descriptionReplacement;
        [SerializeField] private string goalCountID = string.Empty;

        protected IUiObjective uiObjective;
        
        public IUiObjective GetUiObjective => uiObjective;
        public bool IsHidden { get; set; }
        
        public string GetTitle => CreateTitle();
        public string GetTitleID => titleID;
        public string GetDesciption => CreateDescription();
        public string GetDescriptionID => descriptionID;
        public string GetProgressDisplay => GetComponent<ObjectiveCounter>().GetMetaDisplayString;
        public string GetGoalCountID => goalCountID; 
        public string GetGoalCountText => CreateGoalCountText();
        public Sprite GetIcon { get; protected set; }
        public ObjectiveIconType GetIconType { get; protected set; }
        /// <summary>
        /// Example: Third gives 2, and Custom with the default sortingIndex gives -1.
        /// </summary>
        public int SortingIndex => sortingPosition == SortingPosition.Custom ? sortingIndex : (int)sortingPosition;
        protected bool CreateDisplayObjective { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            // IsHidden must be set before Initialize runs, because it is read only at this point.
            if (!IsHidden)
            {
                CreateUiElement();
            }
        }

        protected virtual void CreateUiElement()
        {
            // Subclasses must set CreateDisplayObjective before base initialization reaches this
            // point, otherwise no element is created.
            if (!CreateDisplayObjective)
            {
                return;
            }
            uiObjective = CreateElementByType(Type);
            // A null result means the type has no UI mapping here or no ObjectivePanel was found.
            if (uiObjective == null)
            {
                return;
            }
            if (objectiveCounter != null)
            {
                // The return value is ignored; the call is made before the UI element is
                // initialized from this objective.
                objectiveCounter.ReachedCounter();
            }
            uiObjective.Initialize(this);
        }

        protected IUiObjective CreateElementByType(ObjectiveType objectiveType)
        {
            IUiObjective createdUiObjective = null;
            switch (objectiveType)
            {
                // These three types share the plain objective element. MapRequirement, Highscore
                // and Quest get their own creators, and any other type yields null.
                case ObjectiveType.MapGoal: case ObjectiveType.Unlock: case ObjectiveType.Descriptive:
                    if (UiManager.TryGetPanel(out ObjectivePanel objectivePanel))
                    {
                        return objectivePanel.CreateObjective(customUiPrefab);
                    }
                    break; 
                case ObjectiveType.MapRequirement:
                    if (UiManager.TryGetPanel(out ObjectivePanel objectivePanelMapRequirement))
                    {
                        return objectivePanelMapRequirement.CreateRequirement(customUiPrefab);
                    }
                    break; 
                case ObjectiveType.Highscore:
                    if (UiManager.TryGetPanel(out ObjectivePanel objectivePanel1))
                    {
                        createdUiObjective = objectivePanel1.CreateHighscore(customUiPrefab);
                    }
                    break; 
                case ObjectiveType.Quest:
                    if (UiManager.TryGetPanel(out ObjectivePanel objectivePanel2))
                    {
                        createdUiObjective = objectivePanel2.CreateObjective(customUiPrefab);
                        return createdUiObjective;
                    }
                    // Without an ObjectivePanel, a quest falls back to the main menu QuestPanel
                    // and uses the main menu prefab instead of customUiPrefab.
                    createdUiObjective = QuestPanel.CreateQuest(customMainMenuUiPrefab);
                    break;
            }
            return createdUiObjective;
        }

        public virtual string CreateDescription()
        {
            string locaText = LocaDB.Get(descriptionID, Settings.CurrentSettings.currentLanguage);
            locaText = InsertText(locaText, dynamicDesciptionLocaID, descriptionReplacement);
            return locaText;
        }

        public virtual string CreateTitle()
        {
            string locaText = LocaDB.Get(titleID, Settings.CurrentSettings.currentLanguage);
            locaText = InsertText(locaText, dynamicTitleLocaID, titleReplacement);
            return locaText;
        }

        public virtual string CreateGoalCountText()
        {
            return LocaDB.Get(goalCountID, Settings.CurrentSettings.currentLanguage);
        }

        private string InsertText(string text, string replaceLocaID, ReplacementType type)
        {
            if (type == ReplacementType.None)
            {
                return text;
            }
            if (type == ReplacementType.Auto)
            {
                // ObjectiveCounter converts to IDynamicLocaTags, so Auto uses the counter's own
                // tags when a counter exists and only static tags otherwise.
                IDynamicLocaTags dynamicLocaTags = objectiveCounter;
                if (dynamicLocaTags != null)
                {
                    text = LocaTags.ReplaceDynamicTags(text, dynamicLocaTags.GetLocaTags());
                }
                else
                {
                    text = LocaTags.ReplaceStaticTags(text);
                }
                return text;
            }
            // For RequiredAmount or Loca, the chosen text replaces the custom tag first and static
            // tags are filled afterwards. For example, a required amount of 5 inserts "5".
            string replaceText = string.Empty;
            if (type == ReplacementType.RequiredAmount)
            {
                replaceText = objectiveCounter.RequiredAmount.ToString();
            }
            else if (type == ReplacementType.Loca)
            {
                replaceText = LocaDB.Get(replaceLocaID, Settings.CurrentSettings.currentLanguage);
            }
            text = LocaTags.ReplaceWithCustomText(text, replaceText);    
            text = LocaTags.ReplaceStaticTags(text);
            return text;
        }

        /// <summary>
        /// Unlike InsertText, this looks up any IDynamicLocaTags component on the GameObject, not
        /// just the cached counter, and returns null when there is none.
        /// </summary>
        public List<LocaTag> GetLocaTags()
        {
            IDynamicLocaTags locaTags = GetComponent<IDynamicLocaTags>();
            return locaTags != null ? locaTags.GetLocaTags(): null;
        }
    }
}
