using System;
using UnityEngine;

namespace BrateRex.Stats
{
    /// <summary>HP и урон врага на одном tier.</summary>
    [Serializable]
    public struct StatTierRow
    {
        /// <summary>
        /// A default row leaves both values at zero; nothing here enforces a minimum.
        /// </summary>
        [Tooltip("Максимальное здоровье врага на этом tier.")]
        public float MaxHealth;

        [Tooltip("Урон за один удар на этом tier.")]
        public float Damage;
    }
}
