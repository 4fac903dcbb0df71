using UnityEngine;
using BrateRex.Core.Utils;
using BrateRex.Stats;

namespace BrateRex.Spawning
{
    /// <summary>
    /// Параметры спавна одного конкретного врага. Создаётся по ассету на каждого врага.
    ///
    /// Один спавнер — один тип врага (один префаб). Частота нарастает по количеству секунд с первого
    /// спавна: шаг <see cref="TimedTierUtility.SecondsPerTier"/> сек. Конфиг/прогон на каждый спавнер.
    /// </summary>
    [CreateAssetMenu(fileName = "SpawnConfig", menuName = "Game/Spawn Config")]
    public class SpawnConfigSO : ScriptableObject
    {
        /// <summary>
        /// Fallback when the table has no rows: one enemy every 8 s.
        /// </summary>
        private static readonly SpawnTierRow DefaultSpawnTier = new SpawnTierRow { SpawnCount = 1, SpawnInterval = 8f };

        [field: Tooltip("Тип врага, который спавнит этот конфиг (один префаб на конфиг).")]
        [field: SerializeField] public EnemyDefinitionSO EnemyDefinition { get; private set; }

        [field: Tooltip("Задержка до появления первого юнита (начала первой пачки), сек.")]
        [field: Min(0f)]
        [field: SerializeField] public float StartDelay { get; private set; }

        [field: Tooltip("Таблица количества и интервала спавна по tier (шаг 20 сек от первого спавна).")]
        [field: SerializeField] public SpawnTierTrack SpawnTiers { get; private set; } = new SpawnTierTrack();

        [field: Tooltip("Пауза между юнитами внутри одной пачки, сек. 0 — все сразу.")]
        [field: Min(0f)]
        [field: SerializeField] public float UnitSpawnDelay { get; private set; } = 0.2f;

        /// <summary>
        /// Tier по секундам с первого спавна. Если нет строк tier-таблицы — не найден.
        /// </summary>
        public bool TryGetSpawnTier(float elapsedSinceFirstSpawn, out SpawnTierRow row)
        {
            // Assigned before any early return, so the out row is always usable even if the caller
            // ignores the result.
            row = DefaultSpawnTier;
            var rows = SpawnTiers?.Rows;
            if (rows == null || rows.Length == 0)
                return false;

            // The index is used without a bounds check, so it relies on ResolveTierIndex returning
            // a value from 0 to rows.Length - 1.
            int index = TimedTierUtility.ResolveTierIndex(elapsedSinceFirstSpawn, rows.Length);
            row = rows[index];
            return true;
        }
    }

    /// <summary>Таблица tier: количество и интервал спавна для каждого tier.</summary>
    [System.Serializable]
    public class SpawnTierTrack
    {
        /// <summary>
        /// Row order is time order. An empty or null array makes every lookup fall back to the
        /// default row.
        /// </summary>
        [Tooltip("Tier 0 = первые 20 сек после первого спавна. Последний tier — финальный.")]
        public SpawnTierRow[] Rows;
    }

}
