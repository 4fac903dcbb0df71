using BrateRex.Core.Events;
using UnityEngine;
using UnityEngine.UI;

namespace BrateRex.UI
{
    /// <summary>
    /// Скрипт View
    /// В Inspector назначить Button и канал события.
    /// Сам подпишет OnClick на вызов события канала.
    /// </summary>
    public class RaiseEventButton : MonoBehaviour
    {
        /// <summary>
        /// Not looked up from this object. If left empty, clicks are never wired.
        /// </summary>
        [SerializeField] private Button _button;
        [SerializeField] private VoidEventChannelSO _eventChannel;

        /// <summary>
        /// Wired only while enabled.
        /// </summary>
        private void OnEnable()
        {
            if (_button != null)
            {
                _button.onClick.AddListener(RaiseEvent);
            }
        }

        private void OnDisable()
        {
            if (_button != null)
            {
                _button.onClick.RemoveListener(RaiseEvent);
            }
        }

        private void RaiseEvent()
        {
            // Without a channel a click does nothing.
            if (_eventChannel != null)
            {
                _eventChannel.Raise();
            }
        }
    }
}
