/*
 * Asset holding the coin prefab and the inclusive coin-count range that LootSpawner.Drop reads.
 * Min(0) limits the values in the Inspector, and the defaults give one to three coins per drop.
 */
using UnityEngine;

namespace BrateRex.Loot
{
    /// <summary>
    /// Таблица лута: префаб монеты и диапазон количества монет за дроп.
    /// </summary>
    [CreateAssetMenu(fileName = "LootTable", menuName = "Game/Loot/Loot Table")]
    public class LootTableSO : ScriptableObject
    {
        [field: Tooltip("Префаб монеты (берётся из пула LootSpawner).")]
        [field: SerializeField] public GameObject CoinPrefab { get; private set; }

        [field: Tooltip("Мин. количество монет за дроп.")]
        [field: Min(0)]
        [field: SerializeField] public int MinCount { get; private set; } = 1;

        [field: Tooltip("Макс. количество монет за дроп (включительно).")]
        [field: Min(0)]
        [field: SerializeField] public int MaxCount { get; private set; } = 3;
    }
}
