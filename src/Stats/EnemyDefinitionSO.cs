/*
 * Describes one enemy type and turns the time since that type first spawned into concrete combat
 * stats. TryGetStatTier picks a row from StatTiers by elapsed time, and ResolveStats merges that
 * row's HP and damage with the cooldown and range from Stats into a new CombatantStats.
 */
using BrateRex.Loot;
using BrateRex.Core.Utils;
using UnityEngine;
using BrateRex.Combat;

namespace BrateRex.Stats
{
    /// <summary>
    /// Полное описание типа врага: префаб, лут и баланс.
    /// Валидация min-ов лежит на полях статов атрибутами [Min].
    /// </summary>
    [CreateAssetMenu(fileName = "EnemyDefinition", menuName = "Game/Enemy Definition")]
    public class EnemyDefinitionSO : ScriptableObject
    {
        [field: Tooltip("Идентификатор типа врага (например, knight).")]
        [field: SerializeField] public string Id { get; private set; } = "enemy";

        [field: Tooltip("Префаб врага для спавна.")]
        [field: SerializeField] public GameObject Prefab { get; private set; }

        [field: Tooltip("Таблица лута (задел на будущее, можно оставить пустым).")]
        [field: SerializeField] public LootTableSO Loot { get; private set; }

        /// <summary>
        /// ResolveStats reads only AttackCooldown and AttackRange from here; the MaxHealth and
        /// Damage set on this object do not reach its result.
        /// </summary>
        [field: Tooltip("Базовые боевые параметры: КД атаки и дальность. HP/урон — в StatTiers.")]
        [field: SerializeField] public CombatantStats Stats { get; private set; } = new CombatantStats();

        [field: Tooltip("Таблица HP и урона по tier (шаг 20 сек от первого спавна этого типа).")]
        [field: SerializeField] public StatTierTrack StatTiers { get; private set; } = new StatTierTrack();

        [field: Tooltip("Скорость движения врага к дракону, юнитов в секунду.")]
        [field: SerializeField][field: Min(0f)] public float MoveSpeed { get; private set; } = 2f;

        [field: Tooltip("Макс. зазор (global X), вычитается из AttackRange при спавне: reachX = AttackRange - Random(0..scatter). Чтобы враги не стакались.")]
        [field: SerializeField][field: Range(0f, 1f)] public float AttackRangeScatter { get; private set; } = 0.2f;

        [field: Tooltip("Префаб снаряда. Null = melee (рыцарь).")]
        [field: SerializeField] public GameObject ProjectilePrefab { get; private set; }

        [field: Tooltip("Параметры полёта снаряда. Обязателен, если ProjectilePrefab задан.")]
        [field: SerializeField] public ProjectileFlightConfigSO ProjectileFlightConfig { get; private set; }

        public bool TryGetStatTier(float elapsedSinceFirstSpawn, out StatTierRow row)
        {
            // An empty or missing table returns false with row left at its default.
            row = default;
            var rows = StatTiers?.Rows;
            if (rows == null || rows.Length == 0)
                return false;

            // TimedTierUtility turns elapsed seconds and the row count into the index, and that
            // result is used directly to read rows.
            int tier = TimedTierUtility.ResolveTierIndex(elapsedSinceFirstSpawn, rows.Length);
            row = rows[tier];
            return true;
        }

        /// <summary>HP/урон из таблицы tier + КД/дальность из Stats.</summary>
        public CombatantStats ResolveStats(float elapsedSinceFirstSpawn)
        {
            // With no tier rows the enemy still gets usable stats: 1 HP and 0 damage, plus the
            // usual cooldown and range.
            if (!TryGetStatTier(elapsedSinceFirstSpawn, out var tier))
                tier = new StatTierRow { MaxHealth = 1f, Damage = 0f };

            // A new object is built on each call, so callers can change it without touching the
            // asset.
            return new CombatantStats
            {
                MaxHealth = tier.MaxHealth,
                Damage = tier.Damage,
                AttackCooldown = Stats.AttackCooldown,
                AttackRange = Stats.AttackRange
            };
        }
    }
}
