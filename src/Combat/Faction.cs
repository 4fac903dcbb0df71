namespace BrateRex.Combat
{
    /// <summary>
    /// Сторона юнита: дракон или враги.
    /// </summary>
    public enum Faction
    {
        Dragon,
        Enemy
    }
}
