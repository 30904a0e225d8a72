namespace TerraScape.Configs
{
    public enum BuildingType
    {
        None,
        Keep,
        Tree,
        Lumberjack,
        Hunter,
        House,
        Farm,
        Well,
        MedievalKeep1,
        MedievalKeep2,
        MedievalCatapult,
        MedievalBarracks2
    }
}
