/*
 * A pooled enemy that ties its Health component and animator into an EnemyAgent and registers that
 * agent with the CombatManager while the enemy is active. Awake wires the references into the
 * agent, and Configure stores the release, loot and attack-sound callbacks. Initialize sets up
 * health from the given stats, picks an attack distance with random scatter measured relative to
 * the dragon's x, configures the agent and registers it. ReleaseToPool hands the unit to the
 * release callback or destroys it, while OnDespawn unregisters the agent and resets combat and
 * animator state. The flags _isInitialized and _lootDropped make release and loot drop take effect
 * once per Initialize.
 */
using System;

using BrateRex.Combat;
using BrateRex.Core.Bootstrap;
using BrateRex.Core.Pooling;
using BrateRex.Stats;
using BrateRex.Units.Dragon;

using UnityEngine;

namespace BrateRex.Units.Enemy
{
    /// <summary>
    /// Враг; настраивается через <see cref="EnemyDefinitionSO"/>.
    /// </summary>
    public class EnemyUnit : MonoBehaviour, IPoolable
    {
        [SerializeField]
        [Tooltip("Здоровье врага.")]
        private Health _health;
        [SerializeField]
        [Tooltip("Дочерний Transform — точка вылета лута (фонтан).")]
        private Transform _lootSpawnPoint;

        /// <summary>
        /// Created with the component and reused across pool cycles rather than recreated per
        /// spawn.
        /// </summary>
        private readonly EnemyAgent _agent = new EnemyAgent();
        private IUnitAnimator _animator;
        private EnemyDefinitionSO _definition;
        private Action<EnemyUnit> _releaseCallback;
        private Action<EnemyUnit> _dropLootCallback;
        private Action<EnemyUnit> _attackSfxCallback;
        private bool _isInitialized;
        /// <summary>
        /// Reset in Initialize, not in OnDespawn, so each initialized life can drop loot exactly
        /// once.
        /// </summary>
        private bool _lootDropped;

        /// <summary>Рантайм-состояние врага (тик + обязательства атак).</summary>
        public EnemyAgent Agent => _agent;
        /// <summary>ScriptableObject-дефиниция этого врага.</summary>
        public EnemyDefinitionSO Definition => _definition;

        /// <summary>
        /// Мировая точка вылета лута. Если назначен дочерний Child объект, использует его позицию; иначе — transform самого юнита.
        /// </summary>
        public Vector3 LootSpawnPosition =>
            _lootSpawnPoint != null ? _lootSpawnPoint.position : transform.position;

        private void Awake()
        {
            CacheComponents();

            _agent.Transform = transform;
            _agent.Health = _health;
            // If no animator was found, the agent receives null.
            _agent.Animator = _animator;
        }

        /// <param name="dropLootCallback">Спавнит награду когда враг умирает.</param>
        /// <param name="attackSfxCallback">SFX-колбэк атаки юнита.</param>
        public void Configure(
            Action<EnemyUnit> releaseCallback,
            Action<EnemyUnit> dropLootCallback = null,
            Action<EnemyUnit> attackSfxCallback = null)
        {
            _releaseCallback = releaseCallback;
            _dropLootCallback = dropLootCallback;
            _attackSfxCallback = attackSfxCallback;
        }

        /// <param name="stats">Статы юнита.</param>
        public void Initialize(EnemyDefinitionSO definition, CombatantStats stats)
        {
            _definition = definition;
            // The definition is stored even on this early return. The unit then stays
            // uninitialized and unregistered, and ReleaseToPool ignores it.
            if (definition == null || definition.Stats == null)
            {
                return;
            }

            _health.Configure(Faction.Enemy, null);
            // Health uses the stats passed in, not definition.Stats, which is only checked for
            // null.
            _health.Initialize(stats);

            float dragonX = ResolveDragonX();
            // Example: with AttackRange 5 and scatter 1, the distance falls between 4 and 5, so
            // individual enemies stop at different distances.
            float absoluteAttackDistance = stats.AttackRange - UnityEngine.Random.Range(0f, definition.AttackRangeScatter);
            // Converted relative to the dragon's x at spawn time, which is 0 when no dragon is
            // registered.
            float relativeAttackDistance = CombatRangeUtility.ToRelative(absoluteAttackDistance, dragonX);
            _agent.Configure(stats, definition.MoveSpeed, relativeAttackDistance);

            _animator?.ResetState();

            ServiceLocator.Get<CombatManager>()?.RegisterEnemy(_agent);
            _lootDropped = false;
            _isInitialized = true;
        }

        /// <summary>Вызывает SFX-колбэк атаки юнита.</summary>
        public void NotifyAttackSfx()
        {
            _attackSfxCallback?.Invoke(this);
        }

        /// <summary>Разбрасывает лут юнита. Повторные вызовы игнорируются.</summary>
        public void DropLoot()
        {
            if (_lootDropped)
            {
                return;
            }

            _lootDropped = true;
            _dropLootCallback?.Invoke(this);
        }

        /// <summary>Возвращает врага в пул или уничтожает его.</summary>
        public void ReleaseToPool()
        {
            // Calls before Initialize, or a second call after release, return here, so the release
            // callback runs at most once per initialization.
            if (!_isInitialized)
            {
                return;
            }

            _isInitialized = false;
            if (_releaseCallback != null)
            {
                _releaseCallback(this);
                return;
            }

            // Without a release callback, the object is destroyed instead of pooled.
            Destroy(gameObject);
        }

        public void OnSpawn()
        {
        }

        public void OnDespawn()
        {
            _isInitialized = false;
            // Only the SFX callback is cleared; the release and loot callbacks remain until
            // Configure replaces them.
            _attackSfxCallback = null;
            ServiceLocator.Get<CombatManager>()?.UnregisterEnemy(_agent);
            _agent.ResetCombatState();
            _animator?.ResetState();
        }

        private static float ResolveDragonX()
        {
            PlayerDragon dragon = ServiceLocator.Get<PlayerDragon>();
            return dragon != null && dragon.Transform != null ? dragon.Transform.position.x : 0f;
        }

        private void CacheComponents()
        {
            if (_health == null)
            {
                _health = GetComponent<Health>();
            }

            if (_animator == null)
            {
                _animator = UnitAnimatorUtility.FindOn(this);
            }
        }
    }
}
