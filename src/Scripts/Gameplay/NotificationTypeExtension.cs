/*
 * Extension methods turn NotificationType values into their names or numeric strings, read from
 * two arrays built once when the class is first used, so Enum.ToString does not create a new
 * string on every call. Both methods index the arrays with the enum's numeric value. The arrays
 * are filled in Enum.GetValues order, which sorts by value, so the two match only while the values
 * run 0, 1, 2 and so on without gaps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public static class NotificationTypeExtension
    {
        /// <summary>
        /// Static readonly fields are filled by the type initializer before either extension method
        /// can run.
        /// </summary>
        private static readonly string[] cachedNotificationsStrings = GetEnumStrings();
        private static readonly string[] cachedNotificationsValuesString = GetEnumValueStrings();
        
        /// <summary>
        /// Caching ToString method because Enum.ToString() creates garbage memory.
        /// </summary>
        /// <param name="notificationType"></param>
        /// <returns></returns>
        public static string ToStringCached(this NotificationType notificationType)
        {
            // NONE skips the cache and is formatted on each call.
            if (notificationType == NotificationType.NONE)
            {
                return notificationType.ToString();
            }
            
            int index = (int)notificationType;
            return cachedNotificationsStrings[index];
        }

        public static string ToValueStringCached(this NotificationType notificationType)
        {
            if (notificationType == NotificationType.NONE)
            {
                return ((int)notificationType).ToString();
            }

            int index = (int)notificationType;
            return cachedNotificationsValuesString[index];
        }

        private static string[] GetEnumStrings()
        {
            IList enumTypes = Enum.GetValues(typeof(NotificationType));
            string[] names = new string[enumTypes.Count];
            
            for (int i = 0; i < enumTypes.Count - 1; i++)
            {
                names[i] = enumTypes[i].ToString();
            }
            
            return names;
        }
        
        private static string[] GetEnumValueStrings()
        {
            IList enumTypes = Enum.GetValues(typeof(NotificationType));
            string[] names = new string[enumTypes.Count];
            
            for (int i = 0; i < enumTypes.Count - 1; i++)
            {
                names[i] = ((int)enumTypes[i]).ToString();
            }
            
            return names;
        }
    }
}
