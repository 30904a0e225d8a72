namespace TerraScape.Configs
{
    public static class ExtraCardCategoryExtensions
    {
        public static bool IsBuildingExtra(this ExtraCardCategory category)
        {
            return category == ExtraCardCategory.Building || category == ExtraCardCategory.Legendary;
        }
    }
}
