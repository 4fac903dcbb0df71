/*
 * Reloads the currently active scene by build index when its button is clicked, first resetting
 * Time.timeScale to 1 so the reloaded scene does not start paused. The button falls back to one on
 * the same object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BrateRex.UI
{
    /// <summary>
    /// Надели на кнопку рестарта в паузе.
    /// OnClick: RestartButton.Restart()
    /// </summary>
    public class RestartButton : MonoBehaviour
    {
        [SerializeField, Tooltip("Кнопка рестарта. Если пусто — берётся с этого объекта.")]
        private Button _button;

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
                _button.onClick.AddListener(Restart);
            }
        }

        private void OnDisable()
        {
            if (_button != null)
            {
                _button.onClick.RemoveListener(Restart);
            }
        }

        public void Restart()
        {
            Time.timeScale = 1f;
            // LoadScene defaults to single mode, replacing all loaded scenes.
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
    }
}
