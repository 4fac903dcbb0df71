using System;
using UnityEngine;

namespace BrateRex.Stats
{
    /// <summary>
    /// Боевые характеристики одного юнита (враг или дракон).
    /// Чистый класс данных, добавляется в инспекторные SO через [SerializeField].
    /// </summary>
    [Serializable]
    public class CombatantStats
    {
        [Header("Здоровье")]
        [Tooltip("Максимальное здоровье юнита.")]
        [Min(1f)] public float MaxHealth = 100f;

        [Header("Атака")]
        [Tooltip("Урон за один удар.")]
        [Min(0f)] public float Damage = 10f;

        [Tooltip("Пауза перед КАЖДЫМ ударом, в секундах.")]
        [Min(0.01f)] public float AttackCooldown = 1f;

        /// <summary>
        /// AttackRange is read as a stop line on the world X axis rather than a distance; the enemy
        /// keeps walking while its X is greater than this value.
        /// </summary>
        [Tooltip("Линия остановки и атаки (global world X). Враг идёт, пока его X больше reachX.")]
        [Min(0.01f)] public float AttackRange = 1f;
    }
}
