/*
 * Gives every reward a common display surface. Each public property calls a protected virtual
 * getter whose default is an empty string, null or false, so a subclass overrides only what it
 * shows. GetTooltipID caches the first non-empty tooltip ID, and a value assigned through its
 * setter takes precedence over the subclass's ID. Initialize and OnComplete do nothing at this
 * level.
 */
using TerraScape.Audio;
using TerraScape.Gameplay;
using TerraScape.PlayerProfile;
using UnityEngine;
using static TerraScape.PlayerProfile.ThemeExperienceData;

namespace TerraScape.Objectives
{
    using TerraScape.Configs;
    using TerraScape.Loca;
    using TerraScape.UI;
    using Utilities;
    using static TerraScape.Configs.Building;
    using static TerraScape.Configs.PlayerConfig;

    /// <summary>
    /// Reward for completing an Objective
    /// </summary>
    public abstract class ObjectiveReward : ObjectiveCompletion
    {
        /// <summary>
        /// These properties recompute on every read. Only the tooltip ID is cached.
        /// </summary>
        public string GetRewardDisplayString => GetRewardDisplay();
        public string Amount => GetAmount();
        public Sprite Sprite => GetSprite();
        public Sprite SpriteVariant => GetSpriteVariant();
        public string GetTooltipID
        {
            get { 

                // An empty result is not cached, so the virtual lookup runs again on each read
                // until it returns a non-empty ID.
                if (string.IsNullOrEmpty(tooltipID))
                    tooltipID = GetTooltipLocaID();

                return tooltipID;
            }
            set { tooltipID = value; }
        }
        public Color? BackgroundColor => GetBackgroundColor();
        public bool IsHighlighted => GetIsHighlighted();
        /// <summary>
        /// False unless a subclass sets it.
        /// </summary>
        public bool IsPositive { get; protected set; }
        public bool IsHidden => GetIsHidden();

        string tooltipID = string.Empty;

        public virtual void Initialize(BaseObjective baseObjective)
        {


        }

        public override void OnComplete() {

         }
        protected virtual string GetRewardDisplay() { return string.Empty; } 
        protected virtual string GetTooltipLocaID() { return string.Empty; }
        protected virtual string GetAmount() { return string.Empty; }
        protected virtual bool GetIsHidden() { return false; }
        protected virtual Sprite GetSprite() { return null; }
        protected virtual Sprite GetSpriteVariant() { return null; }
        protected virtual Color? GetBackgroundColor() { return null; }
        protected virtual bool GetIsHighlighted() { return false; }
    }
}
