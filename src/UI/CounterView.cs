/*
 * Shows an integer from an event channel in a TextMeshPro label. Each value is shortened through
 * NumberFormatter or written with plain ToString, depending on _useShortFormat. The label is
 * written only when the formatted string differs from the last one set. The subscription follows
 * the component's enabled state, so no updates arrive while it is disabled.
 */
using BrateRex.Core.Events;
using BrateRex.Core.Utils;
using TMPro;
using UnityEngine;

namespace BrateRex.UI
{
    /// <summary>
    /// Subscribes to a gold event channel and updates a single text element.
    /// </summary>
    public sealed class CounterView : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Канал события с количеством.")]
        private IntEventChannelSO _counterChannel;

        [SerializeField]
        [Tooltip("Текст для отображения числа.")]
        private TextMeshProUGUI _label;

        [SerializeField]
        [Tooltip("Сокращать числа (1000 → 1K, 1000000 → 1M).")]
        private bool _useShortFormat = true;

        /// <summary>
        /// Holds the last string written, so repeated values can skip the text assignment.
        /// </summary>
        private string _lastText;

        private void Awake()
        {
            // This fallback lets the view sit directly on the label object.
            if (_label == null)
            {
                _label = GetComponent<TextMeshProUGUI>();
            }
        }

        private void OnEnable()
        {
            if (_counterChannel != null)
            {
                _counterChannel.Subscribe(UpdateCounter);
            }
        }

        private void OnDisable()
        {
            if (_counterChannel != null)
            {
                _counterChannel.Unsubscribe(UpdateCounter);
            }
        }

        private void UpdateCounter(int value)
        {
            if (_label == null)
            {
                return;
            }

            string formatted = _useShortFormat ? NumberFormatter.Format(value) : value.ToString();
            // Any value that formats to the same string as before leaves the label untouched.
            if (formatted == _lastText)
            {
                return;
            }

            _lastText = formatted;
            _label.text = formatted;
        }
    }
}
