using System;
using UnityEngine;

namespace BrateRex.Stats
{
    /// <summary>Здание со skill-панелью.</summary>
    public enum DragonBuilding
    {
        Cultists,
        DragonStatue,
        MagicColumn
    }

    /// <summary>Трек апгрейда параметра дракона.</summary>
    public enum DragonUpgradeTrack
    {
        MaxHealth,
        HpRegen,
        PawDamage,
        PawCooldown,
        FireDamage,
        FireCooldown
    }

    /// <summary>Один уровень трека апгрейда: цена и новое значение.</summary>
    [Serializable]
    public struct UpgradeLevelRow
    {
        [Tooltip("Цена уровня в Gold.")]
        public int GoldCost;

        [Tooltip("Новое абсолютное значение трека после покупки этого уровня.")]
        public float Value;
    }
}
