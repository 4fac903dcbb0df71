/*
 * Runs the title menu: it wires the four menu buttons and the panels' back buttons in Awake, shows
 * at most one of the settings and authors panels at a time, and locks the menu buttons while
 * either is open. Every Button under this object also gets DOTween hover and click scale effects
 * through EventTrigger entries. Starting the game locks the menu and stops those tweens before
 * asking SceneLoadController to load the game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using BrateRex.Core.Loading;

namespace BrateRex.Title
{
    public class Title : MonoBehaviour
    {
        [Header("Кнопки меню")]
        [SerializeField] private Button _startButton;
        [SerializeField] private Button _settingsButton;
        [SerializeField] private Button _autorsButton;
        [SerializeField] private Button _exitButton;

        [Header("Панели")]
        [SerializeField] private GameObject _settingsPanel;
        [SerializeField] private GameObject _autorsPanel;

        [Header("Название главной сцены")]
        [SerializeField] private string _gameSceneName = "SampleScene";

        // Состояние
        private bool _isSettingsOpen;
        private bool _isAutorsOpen;
        /// <summary>
        /// Filled in Awake; SetButtonsInteractable iterates it, so it must exist before any open or
        /// close call.
        /// </summary>
        private Button[] _menuButtons;
        /// <summary>
        /// Kept only so tweens on these transforms can be killed before scene load and on destroy.
        /// </summary>
        private Transform[] _buttonTransforms;

        private void Awake()
        {
            SubscribeButtons();
            InitializeButtonBlockers();
            AddButtonEffects();  // добавляет эффекты кнопкам
        }

        private void InitializeButtonBlockers()
        {
            // Собираем все кнопки меню
            _menuButtons = new Button[] { _startButton, _settingsButton, _autorsButton, _exitButton };
        }

        private void SubscribeButtons()
        {
            if (_startButton != null) _startButton.onClick.AddListener(StartGame);
            if (_exitButton != null) _exitButton.onClick.AddListener(ExitGame);
            if (_settingsButton != null) _settingsButton.onClick.AddListener(() => OpenSettings());
            if (_autorsButton != null) _autorsButton.onClick.AddListener(() => OpenAutors());
            SetupBackButtons();
        }

        private void StartGame()
        {
            // Locking the buttons first stops a second click from requesting the load again, and
            // killing tweens keeps scale tweens from running on buttons being torn down.
            SetButtonsInteractable(false);
            KillButtonTweens();
            SceneLoadController.Instance.LoadScene(_gameSceneName);
        }

        private void OnDestroy()
        {
            KillButtonTweens();
        }

        private void KillButtonTweens()
        {
            if (_buttonTransforms == null)
                return;

            for (int i = 0; i < _buttonTransforms.Length; i++)
            {
                if (_buttonTransforms[i] != null)
                    _buttonTransforms[i].DOKill();
            }
        }

        private void OpenSettings()
        {
            if (_settingsPanel == null) return;
            // Switching straight from authors to settings: CloseAutors re-enables the buttons
            // because settings is still closed, then the lines below disable them again.
            if (_isAutorsOpen) CloseAutors();
            // A second open while already open changes nothing.
            if (_isSettingsOpen) return;
            _isSettingsOpen = true;
            _settingsPanel.SetActive(true);
            SetButtonsInteractable(false);
        }

        private void OpenAutors()
        {
            if (_autorsPanel == null) return;
            if (_isSettingsOpen) CloseSettings();
            if (_isAutorsOpen) return;
            _isAutorsOpen = true;
            _autorsPanel.SetActive(true);
            SetButtonsInteractable(false);
        }

        private void CloseSettings()
        {
            if (!_isSettingsOpen || _settingsPanel == null) return;
            _isSettingsOpen = false;
            _settingsPanel.SetActive(false);
            // Buttons come back only when neither panel is open.
            if (!_isAutorsOpen) SetButtonsInteractable(true);
        }

        private void CloseAutors()
        {
            if (!_isAutorsOpen || _autorsPanel == null) return;
            _isAutorsOpen = false;
            _autorsPanel.SetActive(false);
            if (!_isSettingsOpen) SetButtonsInteractable(true);
        }

        // Включить/выключить все кнопки главного меню
        private void SetButtonsInteractable(bool interactable)
        {
            foreach (var btn in _menuButtons)
                if (btn != null) btn.interactable = interactable;
        }

        private void ExitGame()
        {
            Application.Quit();
        }

        private void AddButtonEffects()
        {
            // Находим все кнопки в дочерних объектах
            Button[] buttons = GetComponentsInChildren<Button>(true);
            // The buttons were found with inactive children included, so buttons on objects hidden
            // at Awake also get the effects.
            _buttonTransforms = new Transform[buttons.Length];

            for (int i = 0; i < buttons.Length; i++)
            {
                _buttonTransforms[i] = buttons[i].transform;
                AddHoverEffect(buttons[i]);
                AddClickEffectDirect(buttons[i]);
            }
        }

        private void AddHoverEffect(Button button)
        {
            // Scale is captured once here, so exit always returns to the scale the button had at
            // setup, not to whatever it was mid-tween.
            Vector3 originalScale = button.transform.localScale;
            var trigger = button.GetComponent<EventTrigger>();
            if (trigger == null) trigger = button.gameObject.AddComponent<EventTrigger>();

            trigger.triggers.Add(new EventTrigger.Entry
            {
                eventID = EventTriggerType.PointerEnter,
                callback = new EventTrigger.TriggerEvent()
            });
            // The entry was just appended, so the last index is the one to hook; hover and click
            // effects may share one EventTrigger on the button.
            trigger.triggers[trigger.triggers.Count - 1].callback.AddListener((_) =>
            {
                // Disabled buttons do not grow, but the exit handler below has no such check, so a
                // grown button still shrinks back after being disabled; SetLink ties each tween to
                // the button's GameObject.
                if (button != null && button.interactable)
                    button.transform.DOScale(originalScale * 1.1f, 0.2f).SetEase(Ease.OutBack).SetLink(button.gameObject);
            });

            trigger.triggers.Add(new EventTrigger.Entry
            {
                eventID = EventTriggerType.PointerExit,
                callback = new EventTrigger.TriggerEvent()
            });
            trigger.triggers[trigger.triggers.Count - 1].callback.AddListener((_) =>
            {
                if (button != null)
                    button.transform.DOScale(originalScale, 0.2f).SetEase(Ease.OutBack).SetLink(button.gameObject);
            });
        }

        private void AddClickEffectDirect(Button button)
        {
            Vector3 originalScale = button.transform.localScale;
            var trigger = button.GetComponent<EventTrigger>();
            if (trigger == null) trigger = button.gameObject.AddComponent<EventTrigger>();

            trigger.triggers.Add(new EventTrigger.Entry
            {
                eventID = EventTriggerType.PointerClick,
                callback = new EventTrigger.TriggerEvent()
            });
            trigger.triggers[trigger.triggers.Count - 1].callback.AddListener((_) =>
            {
                if (button == null || !button.interactable) return;

                // Click pulse: 0.8× over 0.1 s, then back to the original scale over another 0.1
                // s; this runs alongside the Button's own onClick.
                button.transform.DOScale(originalScale * 0.8f, 0.1f).SetEase(Ease.OutBack)
                      .SetLink(button.gameObject)
                      .OnComplete(() =>
                      {
                          // The button may be destroyed between the two halves of the pulse.
                          if (button == null) return;
                          button.transform.DOScale(originalScale, 0.1f).SetEase(Ease.OutBack)
                                .SetLink(button.gameObject);
                      });
            });
        }

        private void SetupBackButtons()
        {
            AddBackButton(_settingsPanel, "BackButton");
            AddBackButton(_autorsPanel, "BackButton");
        }

        private void AddBackButton(GameObject panel, string backBtnName)
        {
            if (panel == null) return;
            // Transform.Find with a plain name only looks at direct children of the panel.
            Transform back = panel.transform.Find(backBtnName);
            if (back != null)
            {
                Button backBtn = back.GetComponent<Button>();
                if (backBtn != null)
                {
                    // The listener is chosen by which field the panel is, so the same helper
                    // serves both panels.
                    if (panel == _settingsPanel)
                        backBtn.onClick.AddListener(CloseSettings);
                    else if (panel == _autorsPanel)
                        backBtn.onClick.AddListener(CloseAutors);
                }
            }
        }
    }
}
