/*
 * Shows a tier notice by looking up the configuration for a tier type in the global configs and
 * applying its icon, background color, localized text and effect colors to this notice.
 * ShowTierNotice is the entry point, and SetNoticeEffectColors copies each color from the tier's
 * NoticeColors onto its matching serialized Image.
 */
using TerraScape.Configs;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class TierNotice : Notice
    {
        [SerializeField] Image backgroundImage;

        [Header("Effects")]
        [SerializeField] Image imageVignette;
        [SerializeField] Image imageLenseFlareXL;
        [SerializeField] Image imageLenseFlareL;
        [SerializeField] Image imageLenseFlareM;
        [SerializeField] Image imageLenseFlareS;
        [SerializeField] Image imageLenseFlareXS;
        [SerializeField] Image imageGlowBack;
        [SerializeField] Image imageGlowInside;
        [SerializeField] Image imageSpikes;
        [SerializeField] Image imageSpikes2;
        [SerializeField] Image imageInnerRing;
        [SerializeField] Image imageOuterRing;


        public void ShowTierNotice(TierType tierType)
        {
            Tier tier = Configurations._configs.tiers.GetTierByType(tierType);
            // If no tier matches the type, nothing is changed and the notice keeps whatever it
            // showed before.
            if (tier != null)
            {
                SetNoticeSprite(tier.Icon);
                // Only the background image is null-checked, so it may be left unassigned.
                if (backgroundImage != null)
                {
                    backgroundImage.color = tier.BackgroundColor;

                }
                SetNoticeLoca(tier.TierLoca);
                SetNoticeEffectColors(tier.NoticeColors);
            }
        }

        private void SetNoticeEffectColors(NoticeColors noticeColors)
        {
            // The effect images are used without null checks, so each one must be assigned in the
            // Inspector.
            imageVignette.color = noticeColors.colorVignette;
            imageLenseFlareXL.color = noticeColors.colorLenseFlareXL;
            imageLenseFlareL.color = noticeColors.colorLenseFlareL;
            imageLenseFlareM.color = noticeColors.colorLenseFlareM;
            imageLenseFlareS.color = noticeColors.colorLenseFlareS;
            imageLenseFlareXS.color = noticeColors.colorLenseFlareXS;
            imageGlowBack.color = noticeColors.colorGlowBack;
            imageGlowInside.color = noticeColors.colorGlowInside;
            imageSpikes.color = noticeColors.colorSpikes;
            imageSpikes2.color = noticeColors.colorSpikes2;
            imageInnerRing.color = noticeColors.colorInnerRing;
            imageOuterRing.color = noticeColors.colorOuterRing;
        }

        public void DestroySelf()
        {
            // Removes the whole GameObject, not just this component, and Unity carries this out at
            // the end of the current frame.
            Destroy(gameObject);
        }
    }
}
