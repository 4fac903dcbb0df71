/*
 * Fills a filled Image from a float health channel. Each raise only buffers the latest value, and
 * LateUpdate applies it once. DefaultExecutionOrder(200) makes this LateUpdate run after scripts
 * with lower order values, and several raises in one frame collapse into the last value.
 */
using BrateRex.Core.Events;
using UnityEngine;
using UnityEngine.UI;

namespace BrateRex.UI
{
    /// <summary>
    /// Скрипт View для полоски здоровья (рома).
    /// В Inspector достаточно назначить только слушатель здоровья.
    /// Полоска заполняется слева направо: 0..1 → 0%..100%.
    /// </summary>

    [DefaultExecutionOrder(200)]
    public sealed class HealthBarView : MonoBehaviour
    {
        [SerializeField, Tooltip("Канал события смены здоровья. Тот же что в Health.")]
        private FloatEventChannelSO _healthChannel;

        [SerializeField, Tooltip("Image заполнения полоски (Image Type = Filled).")]
        private Image _fillImage;

        private float _pendingHealth;
        private bool _isDirty;

        private void OnEnable()
        {
            if (_healthChannel != null)
            {
                _healthChannel.Subscribe(UpdateBar);
            }
        }

        private void OnDisable()
        {
            if (_healthChannel != null)
            {
                _healthChannel.Unsubscribe(UpdateBar);
            }
        }

        private void LateUpdate()
        {
            // If no fill image is assigned, the dirty flag stays set and nothing is written.
            if (!_isDirty || _fillImage == null)
            {
                return;
            }

            _isDirty = false;
            _fillImage.fillAmount = _pendingHealth;
        }

        private void UpdateBar(float normalizedHealth)
        {
            _pendingHealth = normalizedHealth;
            _isDirty = true;
        }
    }
}
