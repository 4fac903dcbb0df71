using BrateRex.Combat;
using BrateRex.Stats;

using UnityEngine;

namespace BrateRex.Units.Enemy
{
    /// <summary>
    /// Рантайм-состояние врага: тик + обязательства атак.
    /// </summary>
    public class EnemyAgent
    {
        private CombatantStats _stats;
        private float _moveSpeed;
        private float _relativeAttackDistance;
        private float _attackTimer;

        /// <summary>Transform врага.</summary>
        public Transform Transform { get; set; }
        /// <summary>Здоровье врага.</summary>
        public Health Health { get; set; }
        /// <summary>Аниматор врага.</summary>
        public IUnitAnimator Animator { get; set; }
        /// <summary>Урон одного удара.</summary>
        public float Damage => _stats != null ? _stats.Damage : 0f;
        /// <summary>Стоит ли враг на своей линии атаки.</summary>
        public bool IsAtAttackLine { get; private set; }

        /// <param name="relativeAttackDistance">Линия атаки как расстояние по X от дракона.</param>
        public void Configure(CombatantStats stats, float moveSpeed, float relativeAttackDistance)
        {
            _stats = stats;
            _moveSpeed = moveSpeed;
            _relativeAttackDistance = relativeAttackDistance;
            ResetCombatState();
        }

        /// <summary>Сбрасывает таймер атаки и выход на линию.</summary>
        public void ResetCombatState()
        {
            _attackTimer = 0f;
            IsAtAttackLine = false;
        }

        /// <summary>Идёт к линии атаки, на линии бьёт раз в КД.</summary>
        /// <returns><c>true</c>, если в этот тик враг наносит удар.</returns>
        public bool Tick(float deltaTime, float dragonX)
        {
            if (_stats == null || Health == null || !Health.IsAlive || Transform == null)
            {
                return false;
            }

            if (!IsAtAttackLine)
            {
                Vector3 position = Transform.position;
                float lineX = dragonX + _relativeAttackDistance;
                if (position.x > lineX)
                {
                    position.x = Mathf.Max(position.x - _moveSpeed * deltaTime, lineX);
                    Transform.position = position;
                    IsAtAttackLine = position.x <= lineX;
                    return false;
                }

                IsAtAttackLine = true;
            }

            _attackTimer += deltaTime;
            if (_attackTimer < _stats.AttackCooldown)
            {
                return false;
            }

            _attackTimer -= _stats.AttackCooldown;
            return true;
        }
    }
}
