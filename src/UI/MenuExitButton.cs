/*
 * Loads the main menu scene by name when its button is clicked. The listener is hooked on enable
 * and unhooked on disable, and the button falls back to one on the same object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BrateRex.UI
{
    /// <summary>
    /// Надели на кнопку выхода на главное меню в паузе.
    /// OnClick: MenuExitButton.ExitToMenu()
    /// </summary>
    public class MenuExitButton : MonoBehaviour
    {
        [SerializeField, Tooltip("Кнопка выхода в главное меню. Если пусто — берётся с этого объекта.")]
        private Button _button;

        [SerializeField, Tooltip("Название сцены главного меню.")]
        private string _menuSceneName = "StartMenu";

        private void Awake()
        {
            if (_button == null)
            {
                _button = GetComponent<Button>();
            }
        }

        private void OnEnable()
        {
            if (_button != null)
            {
                _button.onClick.AddListener(ExitToMenu);
            }
        }

        private void OnDisable()
        {
            if (_button != null)
            {
                _button.onClick.RemoveListener(ExitToMenu);
            }
        }

        public void ExitToMenu()
        {
            // Time scale is restored even when no scene name is set, so a blank name still
            // unpauses but loads nothing.
            Time.timeScale = 1f;

            if (string.IsNullOrWhiteSpace(_menuSceneName))
            {
                return;
            }

            SceneManager.LoadScene(_menuSceneName);
        }
    }
}
