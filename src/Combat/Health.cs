using System;

using BrateRex.Core.Events;
using BrateRex.Stats;

using UnityEngine;

namespace BrateRex.Combat
{
    /// <summary>
    /// Здоровье юнита. Каждое изменение шлёт в канал долю Current/Max.
    /// </summary>
    public class Health : MonoBehaviour
    {
        private FloatEventChannelSO _changedChannel;

        /// <summary>Урон получен.</summary>
        public event Action Damaged;
        /// <summary>Здоровье дошло до 0 (один раз).</summary>
        public event Action Died;

        /// <summary>Сторона юнита.</summary>
        public Faction Faction { get; private set; }
        /// <summary>Текущее здоровье.</summary>
        public float Current { get; private set; }
        /// <summary>Максимальное здоровье.</summary>
        public float Max { get; private set; }
        /// <summary>Жив ли юнит.</summary>
        public bool IsAlive { get; private set; }

        /// <summary>Задаёт сторону и канал смены здоровья (может быть <c>null</c>).</summary>
        public void Configure(Faction faction, FloatEventChannelSO changedChannel)
        {
            Faction = faction;
            _changedChannel = changedChannel;
        }

        /// <summary>Полное здоровье, юнит жив.</summary>
        public void Initialize(float max)
        {
            Max = Mathf.Max(0f, max);
            Current = Max;
            IsAlive = true;
            RaiseChanged();
        }

        /// <summary>Полное здоровье по <see cref="CombatantStats.MaxHealth"/>.</summary>
        public void Initialize(CombatantStats stats)
        {
            Initialize(stats != null ? stats.MaxHealth : 0f);
        }

        /// <summary>Меняет максимум; текущее сдвигается на ту же разницу. Не убивает и не воскрешает.</summary>
        public void AdjustMaxHealth(float newMax)
        {
            newMax = Mathf.Max(0f, newMax);
            float current = IsAlive ? Current + newMax - Max : Current;
            Max = newMax;
            Current = Mathf.Clamp(current, 0f, Max);
            RaiseChanged();
        }

        /// <summary>Наносит урон живому юниту.</summary>
        public void TakeDamage(float amount)
        {
            if (!IsAlive || amount <= 0f)
            {
                return;
            }

            Current = Mathf.Max(0f, Current - amount);
            RaiseChanged();
            Damaged?.Invoke();

            if (Current <= 0f)
            {
                IsAlive = false;
                Died?.Invoke();
            }
        }

        /// <summary>Лечит живого юнита, не выше максимума.</summary>
        public void Heal(float amount)
        {
            if (!IsAlive || amount <= 0f)
            {
                return;
            }

            Current = Mathf.Min(Max, Current + amount);
            RaiseChanged();
        }

        private void RaiseChanged()
        {
            if (_changedChannel != null)
            {
                _changedChannel.Raise(Max > 0f ? Current / Max : 0f);
            }
        }
    }
}
