/*
 * A one-shot button that starts the ending. It becomes clickable when the gold reported on the
 * channel reaches the ending controller's DestroyAllGoldCost. A click spends that gold, locks the
 * button and starts the slideshow. The cost is always read from the ending controller, so changing
 * it there changes both the enable check and the amount charged.
 */
using BrateRex.Core.Events;
using BrateRex.Loot;
using UnityEngine;
using UnityEngine.UI;

namespace BrateRex.UI
{
    /// <summary>
    /// UI button in the MagicColumn panel. Enables when gold >= ending cost; one-shot trigger.
    /// </summary>
    public sealed class DestroyAllButton : MonoBehaviour
    {
        [Header("References")]
        [SerializeField]
        [Tooltip("Кнопка Destroy All.")]
        private Button _button;

        [SerializeField]
        [Tooltip("Счётчик золота.")]
        private CoinCounter _coinCounter;

        [SerializeField]
        [Tooltip("Канал gold для обновления interactable.")]
        private IntEventChannelSO _goldChannel;

        [SerializeField]
        [Tooltip("Контроллер слайд-шоу концовки (цена кнопки — в его Inspector).")]
        private EndingSlideshowController _ending;

        private bool _isTriggered;

        private void Awake()
        {
            if (_button == null)
            {
                _button = GetComponent<Button>();
            }

            if (_button != null)
            {
                // The button starts disabled and stays that way until the first gold event
                // arrives.
                _button.interactable = false;
            }
        }

        private void OnEnable()
        {
            if (_button != null)
            {
                _button.onClick.AddListener(HandleClick);
            }

            if (_goldChannel != null)
            {
                _goldChannel.Subscribe(HandleGoldChanged);
            }
        }

        private void OnDisable()
        {
            if (_button != null)
            {
                _button.onClick.RemoveListener(HandleClick);
            }

            if (_goldChannel != null)
            {
                _goldChannel.Unsubscribe(HandleGoldChanged);
            }
        }

        private void HandleClick()
        {
            // This blocks a second trigger, and a click while a slideshow is already running.
            if (_isTriggered || EndingSlideshowController.IsActive)
            {
                return;
            }

            if (_coinCounter == null || _ending == null)
            {
                return;
            }

            int cost = _ending.DestroyAllGoldCost;
            // If Spend fails, no state changes and the button can be tried again.
            if (!_coinCounter.Spend(cost))
            {
                return;
            }

            // Only a successful spend sets the flag, and it is set before Play runs.
            _isTriggered = true;
            if (_button != null)
            {
                _button.interactable = false;
            }

            _ending.Play();
        }

        private void HandleGoldChanged(int currentGold)
        {
            UpdateButtonState(currentGold);
        }

        private void UpdateButtonState(int currentGold)
        {
            // Once triggered, gold changes can no longer re-enable the button.
            if (_button == null || _isTriggered)
            {
                return;
            }

            if (_ending == null)
            {
                return;
            }

            // For example, with the default cost of 1000, a total of 999 keeps the button
            // disabled.
            _button.interactable = currentGold >= _ending.DestroyAllGoldCost;
        }
    }
}
