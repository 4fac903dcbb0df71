/*
 * Global static list of landed coins available for pickup. LootCollectible adds itself when a drop
 * lands or a reservation is cancelled. It removes itself when it starts dropping, is reserved,
 * starts flying, spawns, despawns or is disabled.
 */
using System.Collections.Generic;

namespace BrateRex.Loot
{
    /// <summary>
    /// Реестр лута, который лежит на месте и доступен для подбора.
    /// </summary>
    public static class LootIdleRegistry
    {
        private static readonly List<LootCollectible> _idle = new List<LootCollectible>();

        public static int Count => _idle.Count;

        public static IReadOnlyList<LootCollectible> Idle => _idle;

        public static void Register(LootCollectible collectible)
        {
            // Duplicates are rejected, so a coin appears at most once.
            if (collectible == null || _idle.Contains(collectible))
                return;

            _idle.Add(collectible);
        }

        public static void Unregister(LootCollectible collectible)
        {
            if (collectible == null)
                return;

            int index = _idle.IndexOf(collectible);
            if (index < 0)
                return;

            // Swap-with-last removal avoids shifting the list, but list order is not preserved.
            int lastIndex = _idle.Count - 1;
            if (index != lastIndex)
                _idle[index] = _idle[lastIndex];

            _idle.RemoveAt(lastIndex);
        }
    }
}
