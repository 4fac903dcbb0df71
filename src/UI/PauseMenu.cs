/*
 * Toggles a pause menu each time the channel fires. Opening saves the current Time.timeScale and
 * sets it to 0, and closing puts the saved value back. The open flag and the latest awakened
 * instance are static, so other code can read IsMenuOpen and call CloseIfOpen without holding a
 * reference.
 */
using BrateRex.Core.Events;
using UnityEngine;

namespace BrateRex.UI
{
    /// <summary>
    /// Переключает меню паузы при каждом событии канала. Пока открыто — Time.timeScale = 0.
    /// </summary>
    public class PauseMenu : MonoBehaviour
    {
        [Tooltip("Канал переключения паузы (его поднимает кнопка паузы).")]
        [SerializeField] private VoidEventChannelSO _toggleChannel;

        [Tooltip("Корень меню паузы, показывается при открытии.")]
        [SerializeField] private GameObject _menuRoot;

        /// <summary>
        /// Holds the last menu whose Awake ran; a later one replaces it, and OnDestroy clears it
        /// only while it still points to this menu.
        /// </summary>
        private static PauseMenu _instance;
        private float _savedTimeScale = 1f;

        /// <summary>Открыто ли меню паузы.</summary>
        public static bool IsMenuOpen { get; private set; }

        /// <summary>Закрывает меню, если оно открыто.</summary>
        public static void CloseIfOpen()
        {
            if (IsMenuOpen && _instance != null)
            {
                _instance.Close();
            }
        }

        private void Awake()
        {
            _instance = this;
            IsMenuOpen = false;
            if (_menuRoot != null)
            {
                _menuRoot.SetActive(false);
            }
        }

        private void OnEnable()
        {
            if (_toggleChannel != null)
            {
                // The menu listens only while enabled, so toggles raised while it is disabled are
                // ignored.
                _toggleChannel.Subscribe(Toggle);
            }
        }

        private void OnDisable()
        {
            if (_toggleChannel != null)
            {
                _toggleChannel.Unsubscribe(Toggle);
            }
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                // Clearing the flag here keeps a destroyed menu from leaving IsMenuOpen true for
                // other code.
                IsMenuOpen = false;
                _instance = null;
            }
        }

        private void Toggle()
        {
            if (IsMenuOpen)
            {
                Close();
            }
            else
            {
                Open();
            }
        }

        private void Open()
        {
            // Saving before zeroing lets Close return to the earlier scale, for example a
            // slow-motion 0.5, rather than always to 1.
            _savedTimeScale = Time.timeScale;
            Time.timeScale = 0f;
            IsMenuOpen = true;
            if (_menuRoot != null)
            {
                _menuRoot.SetActive(true);
            }
        }

        private void Close()
        {
            IsMenuOpen = false;
            if (_menuRoot != null)
            {
                _menuRoot.SetActive(false);
            }

            // Because Toggle only opens when closed, _savedTimeScale is never overwritten with the
            // 0 set by Open.
            Time.timeScale = _savedTimeScale;
        }
    }
}
