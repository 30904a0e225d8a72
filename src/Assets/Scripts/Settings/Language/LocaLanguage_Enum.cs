/*
 * The supported localization languages in a fixed order, where english is first and so the default
 * value.
 */
namespace TerraScape.Settings
{
    public enum LocaLanguage
    {
        english,
        german,
        french,
        italian,
        spanishspain,
        portuguesebrazil,
        dutch,
        polish,
        russian,
        japanese,
        korean,
        chinesesimple,
    }
} // namespace TerraScape.Settings
