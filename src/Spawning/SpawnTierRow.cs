using System;
using UnityEngine;

namespace BrateRex.Spawning
{
    /// <summary>Количество врагов в пачке и пауза до следующей на одном tier.</summary>
    [Serializable]
    public struct SpawnTierRow
    {
        [Tooltip("Сколько врагов в одной пачке.")]
        public int SpawnCount;

        [Tooltip("Пауза между пачками, сек.")]
        public float SpawnInterval;
    }
}
