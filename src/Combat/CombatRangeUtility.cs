namespace BrateRex.Combat
{
    /// <summary>
    /// Помощник дистанций боя.
    /// </summary>
    public static class CombatRangeUtility
    {
        /// <summary>Абсолютный X линии атаки как расстояние от дракона.</summary>
        public static float ToRelative(float absoluteX, float dragonX)
        {
            return absoluteX - dragonX;
        }
    }
}
