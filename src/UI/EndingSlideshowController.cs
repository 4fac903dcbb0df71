/*
 * Runs the full-screen comic ending. Awake stores the instance in a static field so other UI can
 * query IsActive and IsBlockingInteraction. Play checks its preconditions, closes the pause menu,
 * skill panels and outlines, and tells the GameController to enter the ending. It then shows the
 * overlay at full black and starts SlideshowRoutine. The routine fades each slide in from black,
 * holds it, and fades back to black before the next one. After the last slide it shows the Back
 * button, which restores time scale and loads the menu scene. All waits and tweens use unscaled
 * time, so the sequence runs even when Time.timeScale is zero.
 */
using System.Collections;
using DG.Tweening;
using BrateRex.Game;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BrateRex.UI
{
    /// <summary>
    /// Full-screen comic ending: black fade → slide, per-slide hold, then Back to menu.
    /// </summary>
    public sealed class EndingSlideshowController : MonoBehaviour
    {
        /// <summary>
        /// The last instance to run Awake wins; OnDestroy clears the field only if it still points
        /// to this instance.
        /// </summary>
        private static EndingSlideshowController _instance;

        [Header("References")]
        [SerializeField]
        [Tooltip("Корень полноэкранного оверлея (inactive по умолчанию).")]
        private GameObject _root;

        [SerializeField]
        [Tooltip("Image для комикс-кадра на весь экран.")]
        private Image _slideImage;

        [SerializeField]
        [Tooltip("Чёрный фон под комиксом — блокирует клики по UI под оверлеем.")]
        private Image _backgroundImage;

        [SerializeField]
        [Tooltip("CanvasGroup чёрного оверлея для затемнения между кадрами.")]
        private CanvasGroup _fadeOverlay;

        [SerializeField]
        [Tooltip("Кнопка «Назад» в главное меню.")]
        private Button _backButton;

        [SerializeField]
        [Tooltip("GameController для остановки геймплея.")]
        private GameController _gameController;

        [Header("Slides")]
        [SerializeField]
        [Tooltip("Комикс-кадры по порядку.")]
        private Sprite[] _slides;

        [Header("Timing")]
        [SerializeField]
        [Tooltip("Длительность fade in/out, сек.")]
        private float _fadeDuration = 0.5f;

        [SerializeField]
        [Tooltip("Показ кадров 1–3 после fade in, сек.")]
        private float _slideHoldDuration = 3f;

        [SerializeField]
        [Tooltip("Показ последнего кадра перед кнопкой «Назад», сек.")]
        private float _lastSlideHoldDuration = 4f;

        [Header("Destroy All")]
        [SerializeField]
        [Tooltip("Цена кнопки Destroy All (золото).")]
        private int _destroyAllGoldCost = 1000;

        [Header("Navigation")]
        [SerializeField]
        [Tooltip("Сцена главного меню.")]
        private string _menuSceneName = "StartMenu";

        private Tween _fadeTween;
        private Coroutine _slideshowRoutine;
        /// <summary>
        /// Nothing in this class clears this flag, so Play runs at most once per instance, and
        /// IsActive stays true after the slides end.
        /// </summary>
        private bool _isPlaying;

        /// <summary>
        /// True while outro slideshow is running.
        /// </summary>
        public static bool IsActive => _instance != null && _instance._isPlaying;

        /// <summary>
        /// True while ending overlay UI is visible (including Skip/Back after slides).
        /// </summary>
        public static bool IsBlockingInteraction =>
            _instance != null && _instance._root != null && _instance._root.activeSelf;

        /// <summary>
        /// Destroy All button gold cost ("Цена кнопки" in slideshow inspector).
        /// </summary>
        public int DestroyAllGoldCost => _destroyAllGoldCost;

        private void Awake()
        {
            _instance = this;

            if (_root != null)
            {
                // The overlay and Back button start hidden; Play shows the overlay and the routine
                // shows the button.
                _root.SetActive(false);
            }

            if (_backButton != null)
            {
                _backButton.gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            if (_backButton != null)
            {
                _backButton.onClick.AddListener(HandleBackClicked);
            }
        }

        private void OnDisable()
        {
            if (_backButton != null)
            {
                _backButton.onClick.RemoveListener(HandleBackClicked);
            }
        }

        private void OnDestroy()
        {
            // The running tween is killed so it cannot keep changing the overlay after
            // destruction.
            KillFadeTween();
            if (_instance == this)
            {
                _instance = null;
            }
        }

        /// <summary>
        /// Plays the outro slideshow after Destroy All.
        /// </summary>
        public void Play()
        {
            if (_isPlaying)
            {
                return;
            }

            if (_gameController != null)
            {
                // The ending cannot start once the controller reports an ending or a game over.
                if (_gameController.IsEnding || _gameController.IsGameOver)
                {
                    return;
                }
            }

            // Without slides, a slide image and a fade overlay there is nothing to show, so Play
            // returns before changing any state.
            if (_slides == null || _slides.Length == 0 || _slideImage == null || _fadeOverlay == null)
            {
                return;
            }

            // Other popups are closed before the overlay appears, so none are left open underneath
            // it.
            PauseMenu.CloseIfOpen();
            BuildingSkillPanelGroup.CloseAll();
            HoverOutlineToggle.ClearAllOutlines();

            if (_gameController != null)
            {
                _gameController.EnterEnding();
            }

            _isPlaying = true;

            if (_backButton != null)
            {
                _backButton.gameObject.SetActive(false);
            }

            if (_root != null)
            {
                _root.SetActive(true);
            }

            EnableInputBlocking();

            // Any previous routine is stopped, so two routines never step the same image.
            if (_slideshowRoutine != null)
            {
                StopCoroutine(_slideshowRoutine);
            }

            _slideshowRoutine = StartCoroutine(SlideshowRoutine());
        }

        private void EnableInputBlocking()
        {
            if (_backgroundImage != null)
            {
                _backgroundImage.raycastTarget = true;
            }

            if (_slideImage != null)
            {
                _slideImage.raycastTarget = true;
            }

            if (_fadeOverlay != null)
            {
                // The overlay starts opaque, so the first slide fades in from black.
                _fadeOverlay.alpha = 1f;
                _fadeOverlay.blocksRaycasts = true;
                _fadeOverlay.interactable = false;
            }
        }

        private IEnumerator SlideshowRoutine()
        {
            for (int i = 0; i < _slides.Length; i++)
            {
                Sprite slide = _slides[i];
                // Null entries are skipped. If the last entry is null, the slide before it gets
                // the normal hold rather than the last-slide hold.
                if (slide == null)
                {
                    continue;
                }

                // The first slide skips the fade to black because the overlay is already opaque.
                if (i > 0)
                {
                    yield return FadeOverlay(0f, 1f);
                }

                _slideImage.sprite = slide;

                yield return FadeOverlay(1f, 0f);

                // With the defaults and four slides: 0.5+3, then 0.5+0.5+3 for each of slides two
                // and three, then 0.5+0.5+4, which is 16.5 seconds in total.
                float hold = i == _slides.Length - 1 ? _lastSlideHoldDuration : _slideHoldDuration;
                if (hold > 0f)
                {
                    // Realtime waits ignore Time.timeScale.
                    yield return new WaitForSecondsRealtime(hold);
                }
            }

            if (_backButton != null)
            {
                _backButton.gameObject.SetActive(true);
            }

            _slideshowRoutine = null;
        }

        private IEnumerator FadeOverlay(float from, float to)
        {
            // Any earlier fade is killed before a new one starts, so only one tween drives the
            // alpha.
            KillFadeTween();

            // A zero or negative duration jumps straight to the target alpha without yielding a
            // frame.
            if (_fadeDuration <= 0f)
            {
                _fadeOverlay.alpha = to;
                if (_fadeOverlay != null)
                {
                    _fadeOverlay.blocksRaycasts = true;
                }

                yield break;
            }

            _fadeOverlay.alpha = from;
            // Raycasts stay blocked even as alpha reaches 0, so clicks never reach the UI under
            // the overlay.
            _fadeOverlay.blocksRaycasts = true;

            bool completed = false;
            // SetUpdate(true) runs the tween on unscaled time; the coroutine checks the completion
            // flag once per frame.
            _fadeTween = _fadeOverlay.DOFade(to, _fadeDuration)
                .SetUpdate(true)
                .OnComplete(() => completed = true);

            while (!completed)
            {
                yield return null;
            }
        }

        private void HandleBackClicked()
        {
            // Time.timeScale is global and carries over scene loads, so it is reset to 1 before
            // the menu loads.
            Time.timeScale = 1f;

            if (string.IsNullOrWhiteSpace(_menuSceneName))
            {
                // With a blank scene name, the click only restores time scale and stays on the
                // ending screen.
                return;
            }

            SceneManager.LoadScene(_menuSceneName);
        }

        private void KillFadeTween()
        {
            if (_fadeTween == null)
            {
                return;
            }

            _fadeTween.Kill();
            _fadeTween = null;
        }
    }
}
