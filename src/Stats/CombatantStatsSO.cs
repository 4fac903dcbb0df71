using UnityEngine;

namespace BrateRex.Stats
{
    /// <summary>
    /// Боевые статы юнита (дракон или враг).
    /// Валидация min-ов лежит на полях <see cref="CombatantStats"/> атрибутами [Min].
    /// </summary>
    [CreateAssetMenu(fileName = "CombatantStats", menuName = "Game/Combatant Stats")]
    public class CombatantStatsSO : ScriptableObject
    {
        /// <summary>
        /// Initialised here so that a newly created asset never holds a null Stats.
        /// </summary>
        [field: Tooltip("Боевые статы юнита: здоровье, урон, КД атаки, скорость.")]
        [field: SerializeField] public CombatantStats Stats { get; private set; } = new CombatantStats();
    }
}
