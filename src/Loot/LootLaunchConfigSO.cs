/*
 * Read-only asset of tuning values for a coin's launch: the throw's distance and angular spread,
 * the fountain arc and its timing, a small start delay and the bounce after landing.
 * LootCollectible only checks that one is bound before a drop starts and then passes it into the
 * drop context; its values are read elsewhere from that context. Setters are private, so values
 * come from the serialized asset.
 */
using UnityEngine;

namespace BrateRex.Loot
{
    /// <summary>
    /// Параметры подброса лута, падения, отскока и разлёта.
    /// </summary>
    [CreateAssetMenu(fileName = "LootLaunchConfig", menuName = "Game/Loot/Launch Config")]
    public class LootLaunchConfigSO : ScriptableObject
    {
        /// <summary>
        /// MinDistance and MaxDistance are independent fields with defaults 1.5 and 3; the Min
        /// attributes only stop negative values in the inspector.
        /// </summary>
        [field: Tooltip("Минимальная дистанция броска по горизонтали.")]
        [field: Min(0f)]
        [field: SerializeField] public float MinDistance { get; private set; } = 1.5f;

        [field: Tooltip("Максимальная дистанция броска по горизонтали.")]
        [field: Min(0f)]
        [field: SerializeField] public float MaxDistance { get; private set; } = 3f;

        /// <summary>
        /// Range(0, 180) clamps the inspector slider, so the configured cone never exceeds a
        /// half-turn.
        /// </summary>
        [field: Tooltip("Ширина конуса разброса: 0 = строго вверх, 90 = от -45 до +45 градусов.")]
        [field: Range(0f, 180f)]
        [field: SerializeField] public float SpreadAngle { get; private set; } = 75f;

        [field: Tooltip("Базовая высота дуги подброса.")]
        [field: Min(0f)]
        [field: SerializeField] public float BaseArcHeight { get; private set; } = 1.5f;

        [field: Tooltip("Дополнительная высота дуги на единицу дистанции до точки приземления.")]
        [field: Min(0f)]
        [field: SerializeField] public float ArcHeightPerDistance { get; private set; } = 0.35f;

        /// <summary>
        /// Min(0.01) on every duration field keeps inspector values above zero.
        /// </summary>
        [field: Tooltip("Длительность основного подброса к полу, сек.")]
        [field: Min(0.01f)]
        [field: SerializeField] public float FountainDuration { get; private set; } = 0.5f;

        [field: Tooltip("Горизонтальная позиция вершины дуги между стартом и целью (0..1).")]
        [field: Range(0f, 1f)]
        [field: SerializeField] public float ApexHorizontalT { get; private set; } = 0.5f;

        [field: Tooltip("Мин. множитель высоты дуги (вертикальная «сила»).")]
        [field: Min(0.01f)]
        [field: SerializeField] public float MinArcHeightMultiplier { get; private set; } = 0.85f;

        [field: Tooltip("Макс. множитель высоты дуги.")]
        [field: Min(0.01f)]
        [field: SerializeField] public float MaxArcHeightMultiplier { get; private set; } = 1.15f;

        /// <summary>
        /// Arc height and bounce height each have their own multiplier pair, while this single
        /// duration pair is labelled for both fountain and bounce.
        /// </summary>
        [field: Tooltip("Мин. множитель длительности фонтана и отскока.")]
        [field: Min(0.01f)]
        [field: SerializeField] public float MinDurationMultiplier { get; private set; } = 0.9f;

        [field: Tooltip("Макс. множитель длительности фонтана и отскока.")]
        [field: Min(0.01f)]
        [field: SerializeField] public float MaxDurationMultiplier { get; private set; } = 1.1f;

        [field: Tooltip("Случайное смещение вершины дуги по горизонтали (±).")]
        [field: Min(0f)]
        [field: SerializeField] public float ApexHorizontalJitter { get; private set; } = 0.08f;

        /// <summary>
        /// Min(0) lets the inspector set the delay cap to zero but not below.
        /// </summary>
        [field: Tooltip("Макс. задержка перед стартом анимации дропа, сек.")]
        [field: Min(0f)]
        [field: SerializeField] public float DropStartDelayMax { get; private set; } = 0.08f;

        [field: Tooltip("Высота отскока от пола.")]
        [field: Min(0f)]
        [field: SerializeField] public float BounceHeight { get; private set; } = 0.12f;

        [field: Tooltip("Длительность отскока, сек.")]
        [field: Min(0.01f)]
        [field: SerializeField] public float BounceDuration { get; private set; } = 0.22f;

        [field: Tooltip("Макс. горизонтальный дрейф отскока (знак случайный).")]
        [field: Min(0f)]
        [field: SerializeField] public float BounceDriftMax { get; private set; } = 0.1f;

        [field: Tooltip("Мин. множитель высоты отскока.")]
        [field: Min(0.01f)]
        [field: SerializeField] public float MinBounceHeightMultiplier { get; private set; } = 0.8f;

        [field: Tooltip("Макс. множитель высоты отскока.")]
        [field: Min(0.01f)]
        [field: SerializeField] public float MaxBounceHeightMultiplier { get; private set; } = 1.2f;

    }
}
