/*
 * Base notice that holds a localized text and an image, and lets subclasses set the text id, tag
 * parameters, sprite and tint.
 */
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class Notice : MonoBehaviour
    {
        [SerializeField] TMPLocalization locaText = null;
        [SerializeField] Image image = null;

        #region Public

        public void SetNoticeLoca(string locaId, LocaTag[] locaParams = null)
        {
            // Calls the parameterless overload when no tags are given.
            if (locaParams != null)
            {
                locaText.SetLoca(locaId, locaParams);
            }
            else
            {
                locaText.SetLoca(locaId);
            }
        }
        public void SetNoticeParams(LocaTag[] locaParams)
        {
            locaText.SetParams(locaParams);
            // Rebuilds the layout of the text's parent right away so the container resizes to fit
            // the new parameter text.
            Helper.ForceRebuildLayout(locaText.transform.parent.GetComponent<RectTransform>());
        }
        public void SetNoticeSprite(Sprite sprite)
        {
            image.sprite = sprite;
        }
        public void SetNoticeSpriteColor(Color color)
        {
            image.color = color;
        }

        #endregion
    }
}
