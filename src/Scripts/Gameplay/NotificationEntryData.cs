/*
 * Stores a notification as a type, a localisation message ID and optional localisation parameters,
 * and can restyle those parameters in red.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.Gameplay
{
    [System.Serializable]
    public class NotificationEntryData
    {
        public NotificationType notificationType = NotificationType.NONE;
        public string messageLocaID = string.Empty;
        /// <summary>
        /// Neither constructor sets this, so it stays null until Update assigns it.
        /// </summary>
        public LocaTag[] locaParams;

        public NotificationEntryData()
        {
        }

        public NotificationEntryData(NotificationType notificationType, string messageLocaID)
        {
            this.notificationType = notificationType;
            this.messageLocaID = messageLocaID;
        }

        public void Update(NotificationType notificationType, string messageLocaID, LocaTag[] locaParams)
        {
            this.notificationType = notificationType;
            this.messageLocaID = messageLocaID;
            this.locaParams = locaParams;
        }

        /// <summary>
        /// Needs locaParams set, since it reads its Length. Each entry is replaced by a
        /// LocaTagStyle copy, and all the copies share one style list holding Red.
        /// </summary>
        public void UpdateToColorStyle()
        {
            List<LocaStyleType> styles = new List<LocaStyleType>()
            { 
                LocaStyleType.Red,
            };

            for (int i = 0; i < locaParams.Length; i++)
            {
                var copy = new LocaTagStyle(locaParams[i]);
                copy.locaStyles = styles;
                locaParams[i] = copy;
            }

            
        }
    }
}
