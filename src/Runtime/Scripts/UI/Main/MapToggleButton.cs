/*
 * Base for map-selection toggle buttons. It holds the serialized UI references, tracks unlock
 * state, a ranking or tier, and a highscore label, and forwards the Toggle's value changes to an
 * overridable hook. Subclasses call Initialize first, which hooks the listener and captures the
 * untinted background color. Each state setter changes visibility and then rebuilds the listed
 * layouts, once immediately and once more at end of frame while the object is active. Ranking and
 * tier exclude each other: setting one resets the other.
 */
using System.Collections;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TerraScape.UI
{
    /// <summary>
    /// Guarantees a Toggle on the same object, so GetComponent in Initialize can find it.
    /// </summary>
    [RequireComponent(typeof(Toggle))]
    public class MapToggleButton : MonoBehaviour
    {
        protected bool isUnlocked;
        protected string unlockId = "";
        protected MapRanking mapRanking;
        protected TierType tier;

        [Header("UI references & co")]
        [SerializeField] protected TMPLocalization nameLoca = default;
        [SerializeField] protected Image mapIcon = default;
        [SerializeField] protected Image mapIconLocked = default;
        [SerializeField] protected RectTransform lockedRect = default;

        [SerializeField] protected GameObject scoreContainer = default;
        [SerializeField] protected TMPLocalization highscoreLoca = default;
        [SerializeField] protected string highscoreLocaId = "ui_map_highscore";
        [Tooltip("make sure to serialize them in the correct order 1->3")]
        [SerializeField] protected Transform[] mapRankingTransforms = default;
        [SerializeField] protected GameObject tierContainer = default;
        [FormerlySerializedAs("tierIcon")]
        [SerializeField] protected Image tierImage = default;
        [SerializeField] protected Image tierBackground = default;

        [SerializeField] protected Image backgroundImage = default;
        [SerializeField] protected Color lockedBackgroundColor = default;

        [SerializeField] protected GameObject pointsIcon = default;

        [SerializeField] protected GameObject scenarioQuestsContainer = default;
        [SerializeField] protected GameObject scenarioQuestsMainCheck = default;
        [SerializeField] protected GameObject scenarioQuestsOptionalCheck = default;
        [SerializeField] protected TooltipTrigger tierTooltip = default;

        /// <summary>
        /// Read from backgroundImage in Initialize and used by subclasses as the untinted unlocked
        /// color.
        /// </summary>
        protected Color defaultBackgroundColor;
        public Toggle toggle;

        public bool IsSetUnlocked => isUnlocked;
        public string UnlockID => unlockId;
        public Toggle Toggle => toggle;

        [Header("Layout")]
        [Tooltip("Will be rebuild in this exact order!")]
        [SerializeField] private List<RectTransform> forcedRebuildTransforms = new List<RectTransform>();

        /// <summary>
        /// Call this once per instance: AddListener registers the handler again on every call.
        /// </summary>
        protected void Initialize()
        {
            toggle = GetComponent<Toggle>();
            if(toggle != null)
            {
                toggle.onValueChanged.AddListener(OnToggleValueChange);
            }

            // Captured before any subclass tint is applied, which is why subclasses call this
            // first.
            defaultBackgroundColor = backgroundImage.color;

            RebuildLayout();
            if (gameObject.activeInHierarchy) StartCoroutine(RebuildLayoutAtEndOfFrame());
        }

        /// <summary>
        /// A locked button also becomes non-interactable, so it cannot be toggled.
        /// </summary>
        public virtual void SetUnlocked(bool unlocked, string unlockId)
        {
            toggle.interactable = unlocked;

            isUnlocked = unlocked;
            this.unlockId = unlockId;

            RebuildLayout();
            if (gameObject.activeInHierarchy) StartCoroutine(RebuildLayoutAtEndOfFrame());
        }

        public void SetRanking(MapRanking mapRanking)
        {
            this.mapRanking = mapRanking;
            // Setting a ranking clears the tier value and hides the tier image, leaving only the
            // ranking transforms visible.
            tier = TierType.None;

            for(int i = 0; i < mapRankingTransforms.Length; i++)
                mapRankingTransforms[i].gameObject.SetActive(i < (int)this.mapRanking);
            tierImage.gameObject.SetActive(false);

            RebuildLayout();
            if (gameObject.activeInHierarchy) StartCoroutine(RebuildLayoutAtEndOfFrame());
        }

        public void SetTier(TierType reachedTier)
        {
            // Setting a tier clears the ranking and hides every ranking transform.
            mapRanking = MapRanking.None;
            tier = reachedTier;

            for(int i = 0; i < mapRankingTransforms.Length; i++)
                mapRankingTransforms[i].gameObject.SetActive(false);

            if(reachedTier != TierType.None)
            {
                // The returned config is used without a null check, so any tier other than None
                // must have a config.
                Configs.Tier tierConfig = Configurations._configs.tiers.GetTierByType(reachedTier);
                if(tierImage != null)
                {
                    tierImage.sprite = tierConfig.Icon;
                }
                if(tierBackground != null)
                {
                    tierBackground.color = tierConfig.BackgroundColor;
                }
                tierContainer.SetActive(true);
            }
            else
            {
                tierContainer.SetActive(false);
            }

            RebuildLayout();
            if (gameObject.activeInHierarchy) StartCoroutine(RebuildLayoutAtEndOfFrame());
        }

        public void SetHighscore(int highscore)
        {
            if(highscore > 0)
            {
                // The id and the number are joined with a space into one string, for example
                // "ui_map_highscore 1500" with the default id; a zero or negative score hides the
                // label.
                highscoreLoca.SetLoca($"{highscoreLocaId} {highscore}");
                highscoreLoca.gameObject.SetActive(true);
            }
            else
            {
                highscoreLoca.gameObject.SetActive(false);
            }

            RebuildLayout();
            if (gameObject.activeInHierarchy) StartCoroutine(RebuildLayoutAtEndOfFrame());
        }

        protected virtual void OnToggleValueChange(bool toggled) { }

        /// <summary>
        /// Repeats the rebuild once the current frame has finished, after the immediate rebuild in
        /// the caller.
        /// </summary>
        protected IEnumerator RebuildLayoutAtEndOfFrame()
        {
            yield return new WaitForEndOfFrame();
            RebuildLayout();
        }

        /// <summary>
        /// Forces a rebuild of each transform in forcedRebuildTransforms.
        /// </summary>
        protected void RebuildLayout()
        {
            Helper.ForceRebuildLayouts(forcedRebuildTransforms);
        }
    }
}
