/*
 * Runs the fight each frame. Registered enemies advance and strike the dragon, the paw hits the
 * nearest enemy at the attack line, fire (when enabled) hits every living enemy, health
 * regenerates in half-second ticks, and dead enemies drop loot and return to their pool.
 * GameController and PlayerDragon are looked up through ServiceLocator every frame, and nothing
 * happens until both exist.
 */
using System.Collections.Generic;

using BrateRex.Core.Bootstrap;
using BrateRex.Game;
using BrateRex.Stats;
using BrateRex.Units.Dragon;
using BrateRex.Units.Enemy;

using UnityEngine;

namespace BrateRex.Combat
{
    /// <summary>
    /// Ведёт бой каждый кадр, пока игра не окончена и не идёт концовка.
    /// Статы дракона читаются каждый кадр, апгрейды действуют сразу.
    /// </summary>
    public class CombatManager : MonoBehaviour
    {
        /// <summary>
        /// Two ticks a second, so HpRegenPerTick 1 heals 2 HP per second.
        /// </summary>
        private const float RegenTickInterval = 0.5f;

        private readonly List<EnemyAgent> _enemies = new List<EnemyAgent>();
        /// <summary>
        /// The snapshot lets enemies be unregistered while their Tick runs, without breaking the
        /// loop; both lists are cleared and reused every frame.
        /// </summary>
        private readonly List<EnemyAgent> _snapshot = new List<EnemyAgent>();
        private readonly List<EnemyAgent> _dead = new List<EnemyAgent>();
        /// <summary>
        /// Fire stays off until SetFireAttackEnabled(true) is called.
        /// </summary>
        private bool _isFireEnabled;
        private float _pawTimer;
        private float _fireTimer;
        private float _regenTimer;

        private void Awake()
        {
            ServiceLocator.Register(this);
        }

        private void OnDestroy()
        {
            ServiceLocator.Unregister(this);
        }

        /// <summary>Добавляет врага в бой (повторно не добавляет).</summary>
        public void RegisterEnemy(EnemyAgent agent)
        {
            // Null and already-registered agents are ignored.
            if (agent != null && !_enemies.Contains(agent))
            {
                _enemies.Add(agent);
            }
        }

        /// <summary>Убирает врага из боя.</summary>
        public void UnregisterEnemy(EnemyAgent agent)
        {
            _enemies.Remove(agent);
        }

        /// <summary>Включает/выключает атаку огнём.</summary>
        public void SetFireAttackEnabled(bool enabled)
        {
            _isFireEnabled = enabled;
        }

        private void Update()
        {
            GameController controller = ServiceLocator.Get<GameController>();
            PlayerDragon dragon = ServiceLocator.Get<PlayerDragon>();
            if (controller == null || dragon == null || dragon.Stats == null || dragon.Health == null)
            {
                return;
            }

            Health dragonHealth = dragon.Health;
            if (!dragonHealth.IsAlive || controller.IsGameOver || controller.IsEnding)
            {
                return;
            }

            DragonCombatStats stats = dragon.Stats;
            float deltaTime = Time.deltaTime;
            float dragonX = dragon.Transform.position.x;

            // If the dragon dies during the enemy step, the rest of the frame is skipped,
            // including the release of dead enemies.
            if (!TickEnemies(deltaTime, dragonX, dragonHealth))
            {
                return;
            }

            TickPaw(deltaTime, dragonX, stats.PawAttack);
            TickFire(deltaTime, stats.FireAttack);
            TickRegen(deltaTime, stats.HpRegenPerTick, dragonHealth);
            ReleaseDeadEnemies();
        }

        private bool TickEnemies(float deltaTime, float dragonX, Health dragonHealth)
        {
            _snapshot.Clear();
            _snapshot.AddRange(_enemies);
            foreach (EnemyAgent agent in _snapshot)
            {
                // Agents removed after the snapshot are skipped. A true result from Tick is
                // treated as an attack this frame.
                if (!_enemies.Contains(agent) || !agent.Tick(deltaTime, dragonX))
                {
                    continue;
                }

                dragonHealth.TakeDamage(agent.Damage);
                EnemyUnit unit = agent.Transform.GetComponent<EnemyUnit>();
                if (unit != null)
                {
                    unit.NotifyAttackSfx();
                }

                // Ticking stops at the first lethal hit, so the agents after it are not ticked
                // this frame.
                if (!dragonHealth.IsAlive)
                {
                    return false;
                }
            }

            return true;
        }

        private void TickPaw(float deltaTime, float dragonX, DragonAttackStats paw)
        {
            // The timer is capped at the cooldown, so time is not banked while no target is in
            // reach. With a 0.5 s cooldown and 3 s without a target, one strike follows, not six,
            // and a cooldown lowered by an upgrade pulls the timer down with it.
            _pawTimer = Mathf.Min(_pawTimer + deltaTime, paw.AttackCooldown);
            if (_pawTimer < paw.AttackCooldown)
            {
                return;
            }

            EnemyAgent target = null;
            float bestDistance = float.MaxValue;
            foreach (EnemyAgent agent in _enemies)
            {
                if (!IsAlive(agent) || !agent.IsAtAttackLine || agent.Transform == null)
                {
                    continue;
                }

                // Distance is along x only; on a tie, the first agent in the list stays the
                // target.
                float distance = Mathf.Abs(agent.Transform.position.x - dragonX);
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    target = agent;
                }
            }

            if (target == null)
            {
                return;
            }

            target.Health.TakeDamage(paw.Damage);
            // The timer resets only when a blow lands.
            _pawTimer = 0f;
        }

        private void TickFire(float deltaTime, DragonFireAttackStats fire)
        {
            if (!_isFireEnabled)
            {
                return;
            }

            // The timer does not run while fire is off.
            _fireTimer += deltaTime;
            if (_fireTimer < fire.AttackCooldown)
            {
                return;
            }

            // Subtracting keeps the overshoot: with a cooldown of 1, a timer of 1.02 leaves 0.02.
            // At most one volley fires per frame.
            _fireTimer -= fire.AttackCooldown;
            // Fire hits every living enemy, whether or not it is at the attack line.
            foreach (EnemyAgent agent in _enemies)
            {
                if (IsAlive(agent))
                {
                    agent.Health.TakeDamage(fire.Damage);
                }
            }
        }

        private void TickRegen(float deltaTime, int regenPerTick, Health dragonHealth)
        {
            _regenTimer += deltaTime;
            if (_regenTimer < RegenTickInterval)
            {
                return;
            }

            // As with fire, the remainder carries over and at most one tick runs per frame; the
            // timer runs even when regen is zero.
            _regenTimer -= RegenTickInterval;
            if (regenPerTick > 0)
            {
                dragonHealth.Heal(regenPerTick);
            }
        }

        private void ReleaseDeadEnemies()
        {
            // Dead agents are gathered first and removed afterwards, because removing from
            // _enemies while enumerating it would throw. Agents with no Health are never released
            // here.
            _dead.Clear();
            foreach (EnemyAgent agent in _enemies)
            {
                if (agent.Health != null && !agent.Health.IsAlive)
                {
                    _dead.Add(agent);
                }
            }

            foreach (EnemyAgent agent in _dead)
            {
                _enemies.Remove(agent);
                EnemyUnit unit = agent.Transform != null ? agent.Transform.GetComponent<EnemyUnit>() : null;
                if (unit != null)
                {
                    // Loot is dropped before the unit goes back to its pool.
                    unit.DropLoot();
                    unit.ReleaseToPool();
                }
            }
        }

        private static bool IsAlive(EnemyAgent agent)
        {
            return agent.Health != null && agent.Health.IsAlive;
        }
    }
}
