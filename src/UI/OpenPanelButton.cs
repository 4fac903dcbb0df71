/*
 * Opens a panel by scaling it from zero to full size with DOTween when its button is clicked.
 * Awake sets the panel to zero scale, so it stays invisible while active until it is opened.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace BrateRex.UI
{
    /// <summary>
    /// Кнопка открытия панели с плавной анимацией появления.
    /// </summary>
    public class OpenPanelButton : MonoBehaviour
    {
        [SerializeField, Tooltip("Кнопка открытия. Если пусто — берётся с этого объекта.")]
        private Button _button;

        [SerializeField, Tooltip("Панель которую нужно открыть.")]
        private GameObject _panel;

        [Header("Animation")]
        [SerializeField, Tooltip("Длительность появления.")]
        private float _duration = 0.2f;
        [SerializeField, Tooltip("Тип анимации.")]
        private Ease _ease = Ease.OutBack;

        private void Awake()
        {
            if (_button == null)
            {
                _button = GetComponent<Button>();
            }

            if (_panel != null)
            {
                _panel.transform.localScale = Vector3.zero;
            }
        }

        private void OnEnable()
        {
            if (_button != null)
            {
                _button.onClick.AddListener(Open);
            }
        }

        private void OnDisable()
        {
            if (_button != null)
            {
                _button.onClick.RemoveListener(Open);
            }
        }

        private void Open()
        {
            if (_panel == null)
            {
                return;
            }

            // Killing tweens on the panel and snapping it to zero makes a repeated click restart
            // the pop-in from nothing instead of racing an earlier tween. SetUpdate(true) lets the
            // tween play while timeScale is 0.
            _panel.transform.DOKill();
            _panel.transform.localScale = Vector3.zero;

            _panel.transform.DOScale(Vector3.one, _duration)
                .SetEase(_ease)
                .SetUpdate(true);
        }
    }
}
