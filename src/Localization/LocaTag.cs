/*
 * Replaces placeholder tags in localized text with looked-up or supplied strings. A LocaTag works
 * out its placeholder from its type, locaID and customTag. ProcessText then swaps every occurrence
 * for either a string the caller passes or the text LocaDB returns for the current language.
 * LocaTagStyle adds a list of style types that LocaTags.StyleText applies in order: to the
 * replacement for non-static tags, or to the whole text for static ones.
 */
using System;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Settings;
using UnityEngine;

namespace TerraScape.Loca
{
    [System.Serializable]
    public class LocaTag
    {
        public string locaID;

        public LocaTagType locaTagType;

        public string customTag;

        public Color color;

        /// <summary>
        /// Dynamic tags wrap the ID in brackets, so locaID "gold" gives "[gold]". Other types use
        /// customTag when it is set, or else the type's own tag string.
        /// </summary>
        protected string GetReplaceTag
        {
            get
            {    
                    if (locaTagType == LocaTagType.Dynamic)
                        return "[" + locaID + "]";

                    if (!string.IsNullOrEmpty(customTag))
                        return customTag;

                    return locaTagType.ToStringTag();
            }
        }
        
        public virtual string ProcessText(string text)
        {
            // Static tags never substitute anything in the base class, so the text comes back
            // unchanged.
            if (locaTagType == LocaTagType.Static)
                return text;

            if (!text.Contains(GetReplaceTag))
                return text;

            // The lookup runs only once a tag is found, and Replace then swaps every occurrence,
            // not just the first.
            string replaceText = GetReplaceText();
            return text.Replace(GetReplaceTag, replaceText);
        }
        
        public virtual string ProcessText(string text, string replaceText)
        {
            if (locaTagType == LocaTagType.Static)
                return text;

            if (!text.Contains(GetReplaceTag))
                return text;


            return text.Replace(GetReplaceTag, replaceText);
        }

        protected string GetReplaceText()
        {
            // A locaID holding spaces is treated as several IDs: "a b" becomes the lookup of "a",
            // a space, then the lookup of "b", each in the current language.
            string[] locaIDs = locaID.Split(' ');
            
            if (locaIDs.Length > 1)
            {
                string loca = string.Empty;

                for (int i = 0; i < locaIDs.Length; i++)
                {
                    if (i > 0)
                        loca += " ";

                    loca += LocaDB.Get(locaIDs[i], CurrentSettings.currentLanguage);

                }
                return loca;
            }

            return LocaDB.Get(locaID, CurrentSettings.currentLanguage);
        }
    }

    [System.Serializable]
    public class LocaTagStyle : LocaTag
    {
        public List<LocaStyleType> locaStyles;

        public LocaTagStyle() : base() { }

        /// <summary>
        /// Only locaID, type and color are copied; customTag is left unset, so the placeholder
        /// falls back to the type's tag. C# picks this overload for a call with just a LocaTag, so
        /// such a call leaves locaStyles null.
        /// </summary>
        public LocaTagStyle(LocaTag locaTag) : base()
        {
            locaID = locaTag.locaID;
            locaTagType = locaTag.locaTagType;
            color = locaTag.color;
        }
        public LocaTagStyle(LocaTag locaTag, bool colorStyle = true) : base()
        {
            locaID = locaTag.locaID;
            locaTagType = locaTag.locaTagType;
            color = locaTag.color;

            if (colorStyle)
                locaStyles = new List<LocaStyleType>() { LocaStyleType.Color };
        }
        public LocaTagStyle(string locaID, LocaTagType locaTagType, Color color, bool colorStyle = true) : base()
        {
            this.locaID = locaID; 
            this.locaTagType = locaTagType;
            this.color = color;

            if (colorStyle)
                locaStyles = new List<LocaStyleType>() { LocaStyleType.Color };
        }

        public override string ProcessText(string text)
        {
            // Unlike the base class, the tag check comes first, so even static tags need their
            // placeholder in the text before any style is applied.
            if (!text.Contains(GetReplaceTag))
                return text;

            if (locaTagType == LocaTagType.Static)
            {
                // For static tags each style is applied to the whole text, with each step taking
                // the previous step's output, and nothing is replaced.
                if (locaStyles != null)
                {
                    for (int i = 0; i < locaStyles.Count; i++)
                    {
                        text = LocaTags.StyleText(text, locaStyles[i], color);
                    }
                }
                return text;
            }

            string replaceText = GetReplaceText();
            if (locaStyles != null)
            {
                for (int i = 0; i < locaStyles.Count; i++)
                {
                    replaceText = LocaTags.StyleText(replaceText, locaStyles[i], color);
                }
            }
            return text.Replace(GetReplaceTag, replaceText);
        }
    }
}
