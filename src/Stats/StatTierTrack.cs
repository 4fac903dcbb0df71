/*
 * Per-tier HP and damage rows that an enemy definition picks from by elapsed time.
 */
using System;
using UnityEngine;

namespace BrateRex.Stats
{
    [Serializable]
    public class StatTierTrack
    {
        [Tooltip("Tier 0 = первые 20 сек после первого спавна. Последний tier — финальный.")]
        public StatTierRow[] Rows;
    }
}
