/*
 * Builds and applies localization tag replacements from the loaded configuration's locaTags set.
 * Bracketed tags in text are swapped for strings fetched from LocaDB in the current language, and
 * StyleText wraps those strings in Unity rich-text markup. Static configured tags are replaced
 * directly from configuration entries. Dynamic tags are left to LocaTag objects, whose ProcessText
 * runs after the static pass. The Create and Replace...Tags methods return null or the input
 * unchanged when Configurations._configs is not yet set.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Loca;
using TerraScape.Settings;
using UnityEngine;

namespace TerraScape {
    public static class LocaTags {
        public static LocaTag CreateLocaTag(string locaID, LocaTagType type) {
            // A type with no configured replacement still yields a tag, with only locaID and type
            // set.
            if (Configurations._configs == null) return null;

            LocaReplacementTag replacementTag = Configurations._configs.locaTags.GetLocaReplacementTagByType(type);
            
            LocaTag locaTag = new LocaTag();
            locaTag.locaID = locaID;
            locaTag.locaTagType = type;
            if (replacementTag != null) {
                locaTag.customTag = replacementTag.ReplacementTag;
                locaTag.color = replacementTag.Color;
            }

            return locaTag;
        }

        public static LocaTagStyle CreateLocaTagStyle(string locaID, LocaTagType type) {
            if (Configurations._configs == null) return null;

            LocaReplacementTag replacementTag = Configurations._configs.locaTags.GetLocaReplacementTagByType(type);

            LocaTagStyle locaTag = new LocaTagStyle();
            locaTag.locaID = locaID;
            locaTag.locaTagType = type;
            if (replacementTag != null) {
                locaTag.customTag = replacementTag.ReplacementTag;
                locaTag.color = replacementTag.Color;
                locaTag.locaStyles = replacementTag.Styles;
            }

            return locaTag;
        }

        public static string ReplaceWithCustomText(string text, string replaceText) {
            // Replaces every "[generic]" occurrence.
            return text.Replace(LocaTagType.GENERIC.ToStringTag(), replaceText);
        }

        public static string ReplaceWithCustomText(string text, LocaTagType locaTagType, string replaceText) {
            return text.Replace(locaTagType.ToStringTag(), replaceText);
        }

        public static string ReplaceWithCustomText(string text, string tag, string replaceText) {
            return text.Replace(tag, replaceText);
        }

        public static bool TryGetTagReplacement(LocaTagType type, out string tag, out string text) {
            LocaReplacementTag locaTag = Configurations._configs.locaTags.GetLocaReplacementTagByType(type);

            if (locaTag == null) {
                tag = string.Empty;
                text = string.Empty;
                // On false both outs are empty strings, never null.
                return false;
            }

            text = LocaDB.Get(locaTag.LocaID, CurrentSettings.currentLanguage);
            // Styles apply in list order, each wrapping the previous result, so [Bold, COLON]
            // gives "<b>text</b>:" while [COLON, Bold] gives "<b>text:</b>".
            for (int i = 0; i < locaTag.Styles.Count; i++) {
                text = StyleText(text, locaTag.Styles[i], locaTag.Color);
            }

            tag = locaTag.ReplacementTag;
            return true;
        }

        public static bool TextContainsTags(string text) {
            // A cheap pre-check: any '[' counts, whether or not it starts a known tag, so false
            // only means the text surely has no tags.
            return text.Contains("[");
        }

        public static string ReplaceStaticTags(string text) {
            // Only non-dynamic configured tags are handled in this method.
            if (Configurations._configs == null) return text;
            if (!TextContainsTags(text)) return text;

            List<LocaReplacementTag> tags = Configurations._configs.locaTags.GetAllReplacementTags();

            text = GetTagReplacementText(text, tags);
            return text;
        }

        public static string ReplaceDynamicTags(string text, List<LocaTag> dynamicTags) {
            if (Configurations._configs == null) return text;
            if (!TextContainsTags(text)) return text;

            List<LocaReplacementTag> tags = Configurations._configs.locaTags.GetAllReplacementTags();

            text = GetTagReplacementText(text, tags);
            // Static tags are replaced first, then each dynamic LocaTag processes the result in
            // list order.
            text = GetTagReplacementText(text, dynamicTags);
            return text;
        }

        public static string GetTagReplacementText(string text, List<LocaTagType> tags) {
            for (int i = 0; i < tags.Count; i++) {
                // Types with no configured replacement are skipped, leaving their tag text in
                // place.
                if (TryGetTagReplacement(tags[i], out string tag, out string locaText)) {
                    text = text.Replace(tag, locaText);
                }
            }

            return text;
        }

        public static string GetTagReplacementText(string text, List<LocaReplacementTag> tags) {
            for (int i = 0; i < tags.Count; i++) {
                // Dynamic entries are left for the LocaTag pass in ReplaceDynamicTags.
                if (!tags[i].IsDynamic) {
                    // Localized text is only fetched and styled when the tag occurs. Replacements
                    // run in list order, so a tag inside text inserted earlier is also replaced if
                    // its entry comes later.
                    if (text.Contains(tags[i].ReplacementTag)) {
                        string tagText = LocaDB.Get(tags[i].LocaID, CurrentSettings.currentLanguage);

                        for (int j = 0; j < tags[i].Styles.Count; j++) {
                            tagText = StyleText(tagText, tags[i].Styles[j], tags[i].Color);
                        }

                        text = text.Replace(tags[i].ReplacementTag, tagText);
                    }
                }
            }

            return text;
        }

        public static string GetTagReplacementText(string text, List<LocaTag> tags) {
            for (int i = 0; i < tags.Count; i++) {
                text = tags[i].ProcessText(text);
            }

            return text;
        }

        public static string StyleText(string text, LocaStyleType locaStyle, Color color) {
            // Applies one style per call; a style not listed here returns the text unchanged.
            if (locaStyle == LocaStyleType.Bold) {
                text = "<b>" + text + "</b>";
            } else if (locaStyle == LocaStyleType.ITALIC) {
                text = "<i>" + text + "</i>";
            } else if (locaStyle == LocaStyleType.COLON) {
                text += ":";
            } else if (locaStyle == LocaStyleType.Color) {
                text = AddColorToText(text, color);
            } else if (locaStyle == LocaStyleType.UNDERLINE) {
                text = "<u>" + text + "</u>";
            } else if (locaStyle == LocaStyleType.STRIKETHROUGH) {
                text = "<s>" + text + "</s>";
            } else if (locaStyle == LocaStyleType.UPPERCASE) {
                text = text.ToUpper();
            } else if (locaStyle == LocaStyleType.LOWERCASE) {
                text = text.ToLower();
            }

            return text;
        }

        public static string AddColorToText(string text, Color highlightColor) {
            // ToHtmlStringRGBA yields eight hex digits including alpha, so opaque red gives
            // "<color=#FF0000FF>text</color>".
            string colorTagOpen = "<color=#" + ColorUtility.ToHtmlStringRGBA(highlightColor) + ">";
            string colorTagClose = "</color>";
            return colorTagOpen + text + colorTagClose;
        }
    }

}
