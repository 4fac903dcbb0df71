/*
 * Drives one building's popup window. A four-state machine (Hidden, Showing, Visible, Hiding)
 * scales the window between zero and one with DOTween. An Input System click action forwards each
 * click to BuildingSkillPanelGroup, with which each enabled instance registers. The public queries
 * read the pointer position and test it against the building's 2D collider in world space or
 * against the window's UI through EventSystem raycasts, and Show and Hide start the animations.
 * Disabling unregisters the instance, kills its tweens and snaps the window back to hidden.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace BrateRex.UI
{
    public class HoverPopupInputSystem : MonoBehaviour
    {
        /// <summary>
        /// Showing and Hiding cover the running tween; Visible and Hidden are set only by the
        /// matching completion callback.
        /// </summary>
        private enum PanelState { Hidden, Showing, Visible, Hiding }

        [Header("References")]
        [SerializeField, Tooltip("UI окно skill-панели.")]
        private GameObject _tooltipWindow;

        [SerializeField, Tooltip("Коллайдер здания для клика. Если пусто — берётся с этого объекта.")]
        private Collider2D _hoverCollider;

        [SerializeField, Tooltip("EventSystem. Если пусто — будет взят EventSystem.current.")]
        private EventSystem _eventSystem;

        [SerializeField, Tooltip("Окно, которое нужно поднимать вверх.")]
        private TargetUiWindow2D _targetUiWindow;

        [Header("Animation")]
        [SerializeField, Tooltip("Длительность появления/скрытия.")]
        private float _duration = 0.2f;
        [SerializeField, Tooltip("Тип анимации появления.")]
        private Ease _showEase = Ease.OutBack;
        [SerializeField, Tooltip("Тип анимации скрытия.")]
        private Ease _hideEase = Ease.InBack;

        [Header("Input")]
        [SerializeField, Tooltip("Input Action для позиции мыши.")]
        private InputActionReference _pointerPositionAction;

        [SerializeField, Tooltip("Input Action для клика мыши.")]
        private InputActionReference _clickAction;

        private Tween _currentTween;
        private Camera _camera;
        /// <summary>
        /// Reused for every UI raycast so that each query does not allocate a new list.
        /// </summary>
        private readonly List<RaycastResult> _raycastResults = new List<RaycastResult>();
        private PanelState _state;

        public bool IsOpen => _state == PanelState.Showing || _state == PanelState.Visible;

        private void Awake()
        {
            if (_hoverCollider == null)
            {
                _hoverCollider = GetComponent<Collider2D>();
            }

            if (_eventSystem == null)
            {
                _eventSystem = EventSystem.current;
            }

            // Camera.main is cached once; if there is none at Awake, IsPointerOverCollider always
            // returns false.
            _camera = Camera.main;

            ResetPanelVisualHidden();
            _state = PanelState.Hidden;
        }

        private void OnEnable()
        {
            // When panels share the same action, each enabled panel adds its own performed
            // handler, so one click invokes HandleClick on every enabled panel.
            BuildingSkillPanelGroup.Register(this);

            if (_pointerPositionAction != null && _pointerPositionAction.action != null)
            {
                _pointerPositionAction.action.Enable();
            }

            if (_clickAction != null && _clickAction.action != null)
            {
                _clickAction.action.Enable();
                _clickAction.action.performed += HandleClick;
            }
        }

        private void OnDisable()
        {
            // Unregister runs before the HasPanels checks below, so the last panel to disable sees
            // no panels left and turns the shared actions off.
            BuildingSkillPanelGroup.Unregister(this);

            // Действия общие для всех зданий: выключаем их, только когда не осталось ни одного.
            if (_pointerPositionAction != null && _pointerPositionAction.action != null && !BuildingSkillPanelGroup.HasPanels)
            {
                _pointerPositionAction.action.Disable();
            }

            if (_clickAction != null && _clickAction.action != null)
            {
                _clickAction.action.performed -= HandleClick;

                if (!BuildingSkillPanelGroup.HasPanels)
                {
                    _clickAction.action.Disable();
                }
            }

            KillTweensOnPanel();
            ResetPanelVisualHidden();
            _state = PanelState.Hidden;
        }

        public bool TryGetPointerScreenPosition(out Vector2 screenPosition)
        {
            screenPosition = default;

            if (_pointerPositionAction == null || _pointerPositionAction.action == null)
            {
                return false;
            }

            screenPosition = _pointerPositionAction.action.ReadValue<Vector2>();
            return true;
        }

        public bool IsPointerOverCollider(Vector2 screenPosition)
        {
            if (_hoverCollider == null || _camera == null)
            {
                return false;
            }

            // Depth from the camera to the collider's plane along z, so that ScreenToWorldPoint
            // lands on that plane. For example, a camera at z -10 and a collider at z 0 give 10.
            float distanceToTarget =
                Mathf.Abs(_camera.transform.position.z - _hoverCollider.transform.position.z);

            Vector3 worldPoint = _camera.ScreenToWorldPoint(
                new Vector3(screenPosition.x, screenPosition.y, distanceToTarget));

            // OverlapPoint uses only the x and y of the world point.
            return _hoverCollider.OverlapPoint(worldPoint);
        }

        public bool IsPointerOverPanelUi(Vector2 screenPosition)
        {
            // A window that is not open never counts as under the pointer, and this includes the
            // time while its hide animation runs.
            if (_tooltipWindow == null || !IsOpen || _eventSystem == null)
            {
                return false;
            }

            PointerEventData eventData = new PointerEventData(_eventSystem)
            {
                position = screenPosition
            };

            _raycastResults.Clear();
            // RaycastAll gathers hits from every raycaster in the EventSystem; a hit on the window
            // or on any of its descendants counts.
            _eventSystem.RaycastAll(eventData, _raycastResults);

            for (int i = 0; i < _raycastResults.Count; i++)
            {
                GameObject hitObject = _raycastResults[i].gameObject;

                if (hitObject == _tooltipWindow || hitObject.transform.IsChildOf(_tooltipWindow.transform))
                {
                    return true;
                }
            }

            return false;
        }

        private void HandleClick(InputAction.CallbackContext context)
        {
            if (BuildingSkillPanelGroup.IsInteractionBlocked)
            {
                return;
            }

            BuildingSkillPanelGroup.ProcessClick(this);
        }

        public void Show() => ShowTooltip();

        public void Hide() => HideTooltip();

        private void ShowTooltip()
        {
            if (_tooltipWindow == null)
            {
                return;
            }

            // Show while already opening or open does nothing. Called during Hiding, it kills the
            // hide and restarts growth from zero scale rather than from the current size.
            if (_state == PanelState.Showing || _state == PanelState.Visible)
            {
                return;
            }

            KillTweensOnPanel();

            _state = PanelState.Showing;
            _tooltipWindow.transform.localScale = Vector3.zero;

            // SetUpdate(true) runs the tween on unscaled time, so the window animates while
            // timeScale is 0.
            _currentTween = _tooltipWindow.transform
                .DOScale(Vector3.one, _duration)
                .SetEase(_showEase)
                .SetUpdate(true)
                .OnComplete(OnShowComplete);
        }

        private void HideTooltip()
        {
            if (_tooltipWindow == null)
            {
                return;
            }

            // Hide while hidden or already hiding does nothing. During Showing, it kills the show
            // tween and shrinks from the current scale.
            if (_state == PanelState.Hidden || _state == PanelState.Hiding)
            {
                return;
            }

            KillTweensOnPanel();

            _state = PanelState.Hiding;

            _currentTween = _tooltipWindow.transform
                .DOScale(Vector3.zero, _duration)
                .SetEase(_hideEase)
                .SetUpdate(true)
                .OnComplete(OnHideComplete);
        }

        private void OnShowComplete()
        {
            // The state guard keeps a completion from overriding a state that a later Show or Hide
            // has already set.
            if (_state == PanelState.Showing)
            {
                _state = PanelState.Visible;
            }
        }

        private void OnHideComplete()
        {
            if (_state == PanelState.Hiding)
            {
                _state = PanelState.Hidden;
            }
        }

        private void ResetPanelVisualHidden()
        {
            if (_tooltipWindow == null)
            {
                return;
            }

            _tooltipWindow.transform.localScale = Vector3.zero;
        }

        private void KillTweensOnPanel()
        {
            KillCurrentTween();

            if (_tooltipWindow != null)
            {
                // DOKill on the transform also stops tweens on it that were never stored in
                // _currentTween.
                _tooltipWindow.transform.DOKill();
            }
        }

        private void KillCurrentTween()
        {
            if (_currentTween == null)
            {
                return;
            }

            // IsActive is false for a tween that was already killed or completed, so Kill is
            // called only on a live one; the reference is cleared either way.
            if (_currentTween.IsActive())
            {
                _currentTween.Kill();
            }

            _currentTween = null;
        }
    }
}
