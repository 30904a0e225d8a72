namespace TerraScape.Configs
{
    public enum NodeBehaviorType
    {
        Spawn,
        Despawn,
        Path,
        PointsCloud,
        Crowd,
        Building,
        Bunny,
        Sheep,
        Move,
        Target_Walk,
        Target_Fly,
        Target_Swim,
        LastTarget_Fly,
        LastTarget_Swim,
        Animate_Idle,
        Animate_Greet,
        Animate_Attack,
        Animate_Flee,
        Animate_Follow,
        Animate_Feed,
        Animate_Stop,
    }
}
