using UnityEngine;

namespace BrateRex.Loot
{
    /// <summary>
    /// Спавнер и конфиг запуска для выброса лута.
    /// </summary>
    internal readonly struct LootDropContext
    {
        public LootSpawner Spawner { get; }

        public LootLaunchConfigSO LaunchConfig { get; }

        /// <summary>
        /// Both references are stored as given; neither is checked for null here.
        /// </summary>
        public LootDropContext(LootSpawner spawner, LootLaunchConfigSO launchConfig)
        {
            Spawner = spawner;
            LaunchConfig = launchConfig;
        }
    }
}
