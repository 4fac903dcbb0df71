/*
 * Fires the dragon's tail and wings idle triggers on two independent timers. ConfigureIdleLoops
 * sets both intervals and zeroes the timers. Each Update adds the frame time to each timer, and
 * once a timer reaches its interval it subtracts one interval and sets that loop's trigger. An
 * interval of zero or less stops its loop, and both loops stay off until ConfigureIdleLoops runs.
 */
using BrateRex.Stats;

using UnityEngine;

namespace BrateRex.Combat
{
    /// <summary>
    /// Запускает idle-анимации хвоста и крыльев дракона с заданными интервалами.
    /// </summary>
    public class DragonAnimator : MonoBehaviour, IUnitAnimator
    {
        [SerializeField]
        [Tooltip("Animator дракона. Пусто — на этом объекте.")]
        private Animator _animator;
        [SerializeField]
        [Tooltip("Триггер idle-анимации хвоста.")]
        private string _tailTrigger = "TailIdle";
        [SerializeField]
        [Tooltip("Триггер idle-анимации крыльев.")]
        private string _wingsTrigger = "WingsIdle";

        private float _tailInterval;
        private float _wingsInterval;
        private float _tailTimer;
        private float _wingsTimer;

        private void Awake()
        {
            if (_animator == null)
            {
                // If this object has no Animator either, the field stays null and TickLoop keeps
                // counting time but skips setting triggers.
                _animator = GetComponent<Animator>();
            }
        }

        private void Update()
        {
            float deltaTime = Time.deltaTime;
            TickLoop(ref _tailTimer, _tailInterval, _tailTrigger, deltaTime);
            TickLoop(ref _wingsTimer, _wingsInterval, _wingsTrigger, deltaTime);
        }

        /// <summary>Задаёт интервалы idle-петель (0 и меньше — петля выключена) и сбрасывает таймеры.</summary>
        public void ConfigureIdleLoops(in DragonIdleAnimationStats stats)
        {
            _tailInterval = stats.TailIdleInterval;
            _wingsInterval = stats.WingsIdleInterval;
            ResetState();
        }

        /// <summary>Сбрасывает таймеры idle-петель.</summary>
        public void ResetState()
        {
            _tailTimer = 0f;
            _wingsTimer = 0f;
        }

        private void TickLoop(ref float timer, float interval, string trigger, float deltaTime)
        {
            if (interval <= 0f)
            {
                return;
            }

            timer += deltaTime;
            if (timer < interval)
            {
                return;
            }

            // Subtracting instead of zeroing keeps the overshoot, so with interval 2 and timer 2.1
            // the next trigger comes 1.9 s later. A single frame fires at most one trigger, even
            // if several intervals have passed.
            timer -= interval;
            if (_animator != null)
            {
                _animator.SetTrigger(trigger);
            }
        }
    }
}
