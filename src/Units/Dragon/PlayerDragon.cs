/*
 * The player-controlled dragon, which keeps a runtime copy of its stats cloned from a stats asset,
 * so upgrades change the copy and not the shared asset. Awake fills in missing Health and animator
 * references from this object and its children. Initialize must run before ApplyStatUpgrade has
 * any effect, since it creates the copy and sets up health with the Dragon faction and the
 * health-changed channel. ApplyStatUpgrade receives absolute values per track, not deltas, and
 * writes them into the copy, clamping some. Enabling fire is forwarded to the CombatManager found
 * through the service locator.
 */
using BrateRex.Combat;
using BrateRex.Core.Bootstrap;
using BrateRex.Core.Events;
using BrateRex.Stats;

using UnityEngine;

namespace BrateRex.Units.Dragon
{
    /// <summary>
    /// Игровой управляемый дракон.
    /// </summary>
    public class PlayerDragon : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Здоровье дракона.")]
        private Health _health;
        [SerializeField]
        [Tooltip("Вспышка цветом при получении урона.")]
        private HitFlashAnimator _hitFlashAnimator;
        [SerializeField]
        [Tooltip("Аниматор дракона на дочернем Visual (лапа и огонь).")]
        private DragonAnimator _dragonAnimator;
        [SerializeField]
        [Tooltip("Статы дракона — отдельный ассет (Assets/Configs/Units/DragonStats).")]
        private DragonStatsSO _stats;
        [SerializeField]
        [Tooltip("Канал смены здоровья дракона (для UI хелсбара).")]
        private FloatEventChannelSO _healthChangedChannel;
        [SerializeField]
        [Tooltip("Child TargetForArchers — центр зоны прилёта стрел лучников.")]
        private Transform _targetForArchers;

        /// <summary>
        /// Null until Initialize succeeds, so Stats returns null before that.
        /// </summary>
        private DragonCombatStats _runtimeStats;

        /// <summary>Transform дракона.</summary>
        public Transform Transform => transform;
        /// <summary>Компонент здоровья.</summary>
        public Health Health => _health;
        /// <summary>Рантайм-статы дракона (мутируются самим драконом при апгрейдах — SO не трогаем).</summary>
        public DragonCombatStats Stats => _runtimeStats;
        /// <summary>Аниматор лапы и огня. <c>null</c> если не назначен.</summary>
        public DragonAnimator DragonAnimator => _dragonAnimator;
        /// <summary>
        /// Transform-ориентир для позиций в мире (напр. центр зоны прилёта стрел лучников).
        /// Возвращает <see cref="_targetForArchers"/> если назначен child-объект, иначе корень дракона.
        /// </summary>
        public Transform TargetForArchers => _targetForArchers != null ? _targetForArchers : transform;
        /// <summary>
        /// Аниматор для AnimationController. <see cref="DragonAnimator"/> если назначен,
        /// иначе fallback на <see cref="HitFlashAnimator"/>.
        /// </summary>
        public IUnitAnimator Animator => _dragonAnimator != null
            ? _dragonAnimator
            : _hitFlashAnimator;

        private void Awake()
        {
            // Only caches references here. Each Initialize call re-clones stats from the asset,
            // which discards earlier upgrades.
            CacheComponents();
        }

        public void Initialize()
        {
            if (_stats == null)
            {
                // Without a stats asset, _runtimeStats stays null and every later ApplyStatUpgrade
                // call is ignored.
                return;
            }

            // Cloning keeps upgrades from mutating the ScriptableObject, which is shared and
            // persists as an asset.
            _runtimeStats = DragonCombatStats.CloneFrom(_stats.Stats);
            _health.Configure(Faction.Dragon, _healthChangedChannel);
            _health.Initialize(_runtimeStats.MaxHealth);
            _hitFlashAnimator?.ResetState();
            // The idle animation data is passed by readonly reference; the animator call is
            // skipped when no DragonAnimator was found.
            _dragonAnimator?.ConfigureIdleLoops(in _runtimeStats.IdleAnimations);
        }

        /// <summary>
        /// Применяет уже вычисленное новое значение от <see cref="BrateRex.Upgrades.UpgradeButton"/>.
        /// Золото списывает кнопка, дракон только применяет новое значение.
        /// </summary>
        /// <param name="track">Какой трек вложился.</param>
        /// <param name="absoluteValue">Абсолютное значение трека после этого апгрейда.</param>
        public void ApplyStatUpgrade(DragonUpgradeTrack track, float absoluteValue)
        {
            // Upgrades arriving before a successful Initialize are dropped.
            if (_runtimeStats == null)
            {
                return;
            }

            // Tracks not listed below fall through silently, since there is no default case.
            switch (track)
            {
                case DragonUpgradeTrack.MaxHealth:
                    _runtimeStats.MaxHealth = absoluteValue;
                    // The new maximum goes both into the stats copy and into the live Health
                    // component.
                    _health?.AdjustMaxHealth(absoluteValue);
                    break;

                case DragonUpgradeTrack.HpRegen:
                    // Rounded to an integer and floored at 0. Example: 2.6 becomes 3 and -1
                    // becomes 0. Unity's RoundToInt sends halves to the even number, so 2.5
                    // becomes 2.
                    _runtimeStats.HpRegenPerTick = Mathf.Max(0, Mathf.RoundToInt(absoluteValue));
                    break;

                case DragonUpgradeTrack.PawDamage:
                    // The read-modify-assign pattern makes the change stick even if the attack
                    // stats are a value type, whose getter would return a copy.
                    DragonAttackStats paw = _runtimeStats.PawAttack;
                    paw.Damage = absoluteValue;
                    _runtimeStats.PawAttack = paw;
                    break;

                case DragonUpgradeTrack.PawCooldown:
                    paw = _runtimeStats.PawAttack;
                    // The cooldown is floored at 0.01, so an absolute value of 0 or below becomes
                    // 0.01 and never reaches zero.
                    paw.AttackCooldown = Mathf.Max(0.01f, absoluteValue);
                    _runtimeStats.PawAttack = paw;
                    break;

                case DragonUpgradeTrack.FireDamage:
                    DragonFireAttackStats fire = _runtimeStats.FireAttack;
                    fire.Damage = absoluteValue;
                    _runtimeStats.FireAttack = fire;
                    break;

                case DragonUpgradeTrack.FireCooldown:
                    fire = _runtimeStats.FireAttack;
                    fire.AttackCooldown = Mathf.Max(0.01f, absoluteValue);
                    _runtimeStats.FireAttack = fire;
                    break;
            }
        }

        /// <summary>Включает/выключает огонь дракона (например после покупки разблокировки).</summary>
        public void SetFireAttackEnabled(bool enabled)
        {
            // Does nothing when no CombatManager is registered in the service locator.
            ServiceLocator.Get<CombatManager>()?.SetFireAttackEnabled(enabled);
        }

        private void CacheComponents()
        {
            if (_health == null)
            {
                _health = GetComponent<Health>();
            }

            if (_hitFlashAnimator == null)
            {
                _hitFlashAnimator = GetComponent<HitFlashAnimator>();
            }

            if (_dragonAnimator == null)
            {
                // Searches this object first and then its children.
                _dragonAnimator = GetComponentInChildren<DragonAnimator>();
            }
        }
    }
}
