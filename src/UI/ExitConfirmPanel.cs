/*
 * Shows a confirmation prompt with two buttons. Confirming restores normal time scale and loads
 * the scene named in _menuSceneName. Cancelling shrinks this panel's own transform to zero scale.
 * Button listeners are added once in Awake and removed in OnDestroy, so they stay hooked up while
 * the object is only disabled.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BrateRex.UI
{
    /// <summary>
    /// Панель подтверждения выхода в меню. Message, Confirm, Cancel по ссылкам.
    /// Сбрасывает Time.timeScale в 1 перед загрузкой сцены.
    /// На Cancel плавно сжимает саму себя (localScale 0).
    /// </summary>
    public class ExitConfirmPanel : MonoBehaviour
    {
        [Header("UI")]
        [SerializeField, Tooltip("Текст который будет показан.")]
        private string _message = "Вы уверены что хотите выйти в главное меню?";
        [SerializeField, Tooltip("Текст сообщения.")]
        private TextMeshProUGUI _messageText;

        [Header("Buttons")]
        [SerializeField, Tooltip("Кнопка подтверждения.")]
        private Button _confirmButton;
        [SerializeField, Tooltip("Кнопка отмены.")]
        private Button _cancelButton;

        [Header("Scene")]
        [SerializeField, Tooltip("Название сцены главного меню.")]
        private string _menuSceneName = "StartMenu";

        [Header("Animation")]
        [SerializeField, Tooltip("Длительность скрытия.")]
        private float _duration = 0.2f;
        [SerializeField, Tooltip("Тип анимации скрытия.")]
        private Ease _hideEase = Ease.InBack;

        private void Awake()
        {
            if (_messageText != null)
            {
                // The message is written once at startup, so later changes to _message do not
                // reach the shown text.
                _messageText.text = _message;
            }

            if (_confirmButton != null)
            {
                _confirmButton.onClick.AddListener(HandleConfirm);
            }

            if (_cancelButton != null)
            {
                _cancelButton.onClick.AddListener(HandleCancel);
            }
        }

        private void OnDestroy()
        {
            if (_confirmButton != null)
            {
                _confirmButton.onClick.RemoveListener(HandleConfirm);
            }

            if (_cancelButton != null)
            {
                _cancelButton.onClick.RemoveListener(HandleCancel);
            }
        }

        private void HandleConfirm()
        {
            // Time.timeScale is global and persists across scene loads, so it is set back to 1
            // before loading; otherwise a paused clock would carry over into the menu.
            Time.timeScale = 1f;
            SceneManager.LoadScene(_menuSceneName);
        }

        private void HandleCancel()
        {
            // Stops any running tween on this transform first so two scale tweens don't compete.
            // SetUpdate(true) puts the hide on unscaled time, so it plays even at timeScale 0. The
            // panel stays active, only scaled to zero.
            transform.DOKill();

            transform.DOScale(Vector3.zero, _duration)
                .SetEase(_hideEase)
                .SetUpdate(true);
        }
    }
}
