/*
 * Tints a sprite with a flash color for a fixed time whenever a Health reports damage. Awake fills
 * in a missing Health or SpriteRenderer from this object and stores the sprite's starting color.
 * OnEnable and OnDisable add and remove the Damaged handler. Each hit sets the flash color and
 * restarts the countdown, and Update restores the stored color once the countdown runs out.
 */
using UnityEngine;

namespace BrateRex.Combat
{
    /// <summary>
    /// Красит спрайт в цвет вспышки, когда <see cref="Health"/> получает урон.
    /// </summary>
    public class HitFlashAnimator : MonoBehaviour, IUnitAnimator
    {
        [SerializeField]
        [Tooltip("Здоровье, на урон которого реагирует вспышка. Пусто — на этом объекте.")]
        private Health _health;
        [SerializeField]
        [Tooltip("Спрайт для вспышки. Пусто — на этом объекте.")]
        private SpriteRenderer _spriteRenderer;
        [SerializeField]
        [Tooltip("Цвет вспышки.")]
        private Color _flashColor = Color.red;
        [SerializeField]
        [Tooltip("Длительность вспышки, сек.")]
        private float _flashDuration = 0.1f;

        private Color _normalColor;
        private float _flashTimeLeft;
        private bool _isFlashing;

        private void Awake()
        {
            if (_health == null)
            {
                _health = GetComponent<Health>();
            }

            if (_spriteRenderer == null)
            {
                _spriteRenderer = GetComponent<SpriteRenderer>();
            }

            if (_spriteRenderer != null)
            {
                // The normal color is captured only once here, so ResetState later overwrites any
                // color set on the sprite after Awake.
                _normalColor = _spriteRenderer.color;
            }
        }

        private void OnEnable()
        {
            if (_health != null)
            {
                _health.Damaged += HandleDamaged;
            }
        }

        private void OnDisable()
        {
            if (_health != null)
            {
                _health.Damaged -= HandleDamaged;
            }
        }

        private void Update()
        {
            if (!_isFlashing)
            {
                return;
            }

            // With a duration of 0.1, the color returns on the first frame where the summed frame
            // times reach 0.1.
            _flashTimeLeft -= Time.deltaTime;
            if (_flashTimeLeft <= 0f)
            {
                ResetState();
            }
        }

        /// <summary>Сразу возвращает обычный цвет.</summary>
        public void ResetState()
        {
            _isFlashing = false;
            if (_spriteRenderer != null)
            {
                _spriteRenderer.color = _normalColor;
            }
        }

        private void HandleDamaged()
        {
            if (_spriteRenderer == null)
            {
                return;
            }

            _spriteRenderer.color = _flashColor;
            // A hit during a flash restarts the full duration instead of adding to the time that
            // is left.
            _flashTimeLeft = _flashDuration;
            _isFlashing = true;
        }
    }
}
