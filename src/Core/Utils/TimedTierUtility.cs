using UnityEngine;

namespace BrateRex.Core.Utils
{
    /// <summary>
    /// Выбор строки tier-таблицы по секундам с первого спавна.
    /// </summary>
    public static class TimedTierUtility
    {
        /// <summary>Длительность одного tier, сек.</summary>
        public const float SecondsPerTier = 20f;

        /// <summary>floor(elapsed / 20), ограниченный 0..count-1; 0 при пустой таблице.</summary>
        public static int ResolveTierIndex(float elapsed, int count)
        {
            if (count <= 0)
            {
                return 0;
            }

            return Mathf.Clamp(Mathf.FloorToInt(elapsed / SecondsPerTier), 0, count - 1);
        }
    }
}
