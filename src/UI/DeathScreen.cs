/*
 * Hides a death image at Awake and shows it when the linked GameController raises GameOver. The
 * handler is attached only while this component is enabled. If GameOver fires while it is
 * disabled, the image stays hidden.
 */
using BrateRex.Game;
using UnityEngine;
using UnityEngine.UI;

namespace BrateRex.UI
{
    /// <summary>
    /// Simple death screen controller.
    /// Subscribes to GameOver event and enables the death black image.
    /// </summary>
    public sealed class DeathScreen : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Ссылка на GameController.")]
        private GameController _gameController;

        [SerializeField]
        [Tooltip("Image которая включится при смерти.")]
        private Image _deathImage;

        private void Awake()
        {
            // The image starts hidden whatever its state in the scene.
            if (_deathImage != null)
            {
                _deathImage.gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            if (_gameController != null)
            {
                _gameController.GameOver += HandleGameOver;
            }
        }

        private void OnDisable()
        {
            // Detaching here keeps the controller from calling into a disabled or destroyed
            // screen.
            if (_gameController != null)
            {
                _gameController.GameOver -= HandleGameOver;
            }
        }

        private void HandleGameOver()
        {
            if (_deathImage != null)
            {
                _deathImage.gameObject.SetActive(true);
            }
        }
    }
}
