/*
 * Read-only asset of tuning values for a coin's flight from pickup to the gold pile.
 * LootCollectible passes it, possibly null, into each flight context together with its own
 * fallback duration. Every property has a private setter, so values come only from the serialized
 * asset edited in the inspector.
 */
using UnityEngine;

namespace BrateRex.Loot
{
    /// <summary>
    /// Параметры полёта монеты от точки подбора к кучке (GoldPile).
    /// </summary>
    [CreateAssetMenu(fileName = "LootFlightConfig", menuName = "Game/Loot/Flight Config")]
    public class LootFlightConfigSO : ScriptableObject
    {
        /// <summary>
        /// This asset only stores the flag; choosing between Duration and Speed happens wherever
        /// the flight context is consumed.
        /// </summary>
        [field: Tooltip("Считать длительность из Speed по дистанции до кучки.")]
        [field: SerializeField] public bool UseSpeed { get; private set; }

        [field: Tooltip("Базовая высота дуги подброса к кучке.")]
        [field: Min(0f)]
        [field: SerializeField] public float BaseArcHeight { get; private set; } = 2f;

        [field: Tooltip("Дополнительная высота дуги на единицу дистанции до кучки.")]
        [field: Min(0f)]
        [field: SerializeField] public float ArcHeightPerDistance { get; private set; } = 0.25f;

        /// <summary>
        /// The Min attributes clamp inspector edits, so Duration and Speed cannot be set to zero or
        /// below there.
        /// </summary>
        [field: Tooltip("Длительность полёта к кучке, сек. Игнорируется при UseSpeed.")]
        [field: Min(0.01f)]
        [field: SerializeField] public float Duration { get; private set; } = 0.7f;

        [field: Tooltip("Скорость полёта по хорде, ед/сек (×1.2 на длину дуги).")]
        [field: Min(0.1f)]
        [field: SerializeField] public float Speed { get; private set; } = 8f;

        /// <summary>
        /// Range(0, 1) limits the slider to the segment between the start point and the pile.
        /// </summary>
        [field: Tooltip("Горизонтальная позиция вершины между стартом и кучкой (0..1).")]
        [field: Range(0f, 1f)]
        [field: SerializeField] public float ApexHorizontalT { get; private set; } = 0.5f;

        [field: Tooltip("Мин. множитель высоты дуги.")]
        [field: Min(0.01f)]
        [field: SerializeField] public float MinArcHeightMultiplier { get; private set; } = 0.9f;

        [field: Tooltip("Макс. множитель высоты дуги.")]
        [field: Min(0.01f)]
        [field: SerializeField] public float MaxArcHeightMultiplier { get; private set; } = 1.1f;

        [field: Tooltip("Мин. множитель длительности полёта.")]
        [field: Min(0.01f)]
        [field: SerializeField] public float MinDurationMultiplier { get; private set; } = 0.92f;

        [field: Tooltip("Макс. множитель длительности полёта.")]
        [field: Min(0.01f)]
        [field: SerializeField] public float MaxDurationMultiplier { get; private set; } = 1.08f;

        [field: Tooltip("Случайное смещение вершины дуги по горизонтали (±).")]
        [field: Min(0f)]
        [field: SerializeField] public float ApexHorizontalJitter { get; private set; } = 0.06f;

        [field: Tooltip("Радиус разброса финиша вокруг GoldPile (диск).")]
        [field: Min(0f)]
        [field: SerializeField] public float LandingScatterRadius { get; private set; } = 0.2f;

    }
}
