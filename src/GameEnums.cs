/// <summary>
/// Holds the Layer enum, whose five categories take values zero to four in declaration order.
/// </summary>
public class GameEnums
{
    public enum Layer
    {
        Projectile,
        Enemy,
        DeadEnemy,
        Floor,
        Landscape,
    }
}
