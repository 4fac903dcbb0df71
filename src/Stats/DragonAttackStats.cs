/*
 * Plain [Serializable] value groups for the dragon's paw attack, fire attack and idle-animation
 * timers, with all times in seconds. Unity shows and saves them as nested fields of whatever
 * object holds them. Each carries only data, with no behaviour.
 */
using System;
using UnityEngine;

namespace BrateRex.Stats
{
    /// <summary>Атака лапой: урон и КД.</summary>
    [Serializable]
    public struct DragonAttackStats
    {
        [Tooltip("Урон лапой за удар.")]
        public float Damage;

        [Tooltip("Пауза между ударами лапой, сек.")]
        public float AttackCooldown;
    }

    /// <summary>Атака огнём: урон и КД.</summary>
    [Serializable]
    public struct DragonFireAttackStats
    {
        [Tooltip("Урон огнём по каждому врагу.")]
        public float Damage;

        [Tooltip("Пауза между выдохами огня, сек.")]
        public float AttackCooldown;
    }

    /// <summary>Интервалы idle-анимаций хвоста и крыльев.</summary>
    [Serializable]
    public struct DragonIdleAnimationStats
    {
        [Tooltip("Секунды между idle-анимациями хвоста. 0 — выключено.")]
        public float TailIdleInterval;

        [Tooltip("Секунды между idle-анимациями крыльев. 0 — выключено.")]
        public float WingsIdleInterval;
    }
}
