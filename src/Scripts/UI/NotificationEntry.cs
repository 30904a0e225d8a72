/*
 * Displays one notification row. Set records the type, loca ID and parameters, turns on the icon
 * configured for that type, and optionally recolors parameter colors for dark backgrounds. It then
 * hands the text to the localization component. Entries are hidden by Awake and shown with
 * Activate, which also moves them first among their siblings.
 */
using MyBox;
using System.Linq;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Utilities;
using TMPro;
using UnityEngine;

namespace TerraScape.UI
{

    public class NotificationEntry : MonoBehaviour
    {
        [SerializeField] NotificationEntryType[] notificationEntryTypes;

        [SerializeField] RectTransform textContainer;
        [SerializeField] TMPLocalization textLocalization;
        [SerializeField] TextMeshProUGUI textfield;
        [SerializeField][Tooltip("Adjusts colors to display text on darker backgrounds.")] bool colorCorrection = true;
        [SerializeField][ConditionalField(nameof(colorCorrection))][Range(0,1)][Tooltip("The HSV - Value which sets the brightness of the color.")] float textColorValue = 1;

        public NotificationEntryData NotificationEntryData { get; private set; }

        /// <summary>
        /// Set relies on NotificationEntryData, which is created here, so Set should run only after
        /// Awake.
        /// </summary>
        void Awake()
        {
            NotificationEntryData = new NotificationEntryData();
            gameObject.SetActive(false);
        }

        public void Set(NotificationType notificationType, string notificationLocaID, LocaTag[] locaParams)
        {
            // Clears the previous type's icon so that only the matching one ends up active.
            DisableAllIcons();

            NotificationEntryData.Update(notificationType, notificationLocaID, locaParams);

            // Takes the first configured entry with this type; when there is none (null), no icon
            // is shown.
            NotificationEntryType entryType = notificationEntryTypes.FirstOrDefault(x => x.notificationType == notificationType);

            if (colorCorrection && locaParams != null)
            {
                foreach (var param in locaParams)
                {
                    // This changes the passed LocaTag objects themselves, so callers see the new
                    // colors. Only brightness is replaced, hue and saturation are kept, and
                    // HSVToRGB returns alpha 1.
                    param.color = AdjustColorHSV(param.color, -1, -1, textColorValue);
                }
            }

            if (entryType != null)
            {
                entryType.ActivateIcon(textfield);
            }

            textLocalization.SetLoca(notificationLocaID, locaParams);
        }

        public void Set(NotificationEntryData notificationEntryData)
        {
            // Replaces the data object, then Set calls Update on that same object with its own
            // fields.
            NotificationEntryData = notificationEntryData;
            Set(notificationEntryData.notificationType, notificationEntryData.messageLocaID, notificationEntryData.locaParams);
        }

        public void Activate()
        {
            gameObject.SetActive(true);
            transform.SetAsFirstSibling();

            // Rebuilds the text container's layout right after activation.
            Helper.ForceRebuildLayout(textContainer);
        }

        public void Deactivate()
        {
            gameObject.SetActive(false);
        }

        void DisableAllIcons()
        {
            if (notificationEntryTypes == null)
            {
                return;
            }

            foreach (var entryType in notificationEntryTypes)
            {
                if (entryType != null && entryType.icon != null && entryType.icon.activeSelf)
                {
                    entryType.icon.SetActive(false);
                }
            }
        }

        /// <summary>
        /// -1 means keep that component. For example, (0.5,0,0) is HSV (0,1,0.5); with value 1 it
        /// becomes (1,0,0).
        /// </summary>
        Color AdjustColorHSV(Color baseColor, float hue = -1, float saturation = -1, float value = -1)
        {
            Color.RGBToHSV(baseColor, out var _hue, out var _saturation, out var _value);

            var newHue = hue != -1 ? hue : _hue;
            var newSat = saturation != -1 ? saturation : _saturation;
            var newVal = value != -1 ? value : _value;

            return Color.HSVToRGB(newHue, newSat, newVal);
        }

        [System.Serializable]
        public class NotificationEntryType
        {
            public GameObject icon;

            /// <summary>
            /// Only toggles the icon; a missing icon is ignored.
            /// </summary>
            public void ActivateIcon(TextMeshProUGUI notificationTypeTextfield)
            {
                if (icon == null)
                {
                    return;
                }

                icon.SetActive(true);
            }

            public string name = "";
            public NotificationType notificationType = NotificationType.NONE;
        }
    }
}
