/*
 * Maps LocaTagType values to bracketed tag text and tests localized strings for them. The table is
 * built once when the class initialises: each enum name is lower-cased and bracketed, so GENERIC
 * becomes "[generic]".
 */
using TerraScape.Configs;
using TerraScape.Loca;
using TerraScape.Settings;

namespace TerraScape {
    public static class LocaTagTypeExtension {
        private readonly static string[] s_enumStringValues = GetEnumStrings();
        private static string[] GetEnumStrings() {
            var enumValues = System.Enum.GetValues(typeof(LocaTagType));
            var localizeNames = new string[enumValues.Length];

            for (int i = 0; i < enumValues.Length; i++) {
                localizeNames[i] = "[" + enumValues.GetValue(i).ToString().ToLower() + "]";
            }

            return localizeNames;
        }

        public static string ToStringTag(this LocaTagType tag) {
            // Indexing by the numeric value assumes the enum values run 0, 1, 2 and so on, in
            // declaration order.
            return s_enumStringValues[(int)tag];
        }

        public static bool ContainsLocaTag(this string loca, LocaTagType tag) {
            return LocaDB.Get(loca, CurrentSettings.currentLanguage).IndexOf(LocaTagTypeExtension.ToStringTag(tag)) > -1;
        }
    }
}
