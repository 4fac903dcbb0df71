/*
 * Puts a lock overlay over a building's skill panel and removes it once the player pays that
 * building's gold cost, read from the dragon stats asset. Gold updates arrive on an int event
 * channel and set whether the unlock button can be clicked. A click goes through HandleUnlock,
 * which spends the gold through CoinCounter and then calls ApplyUnlock. After unlocking,
 * _isUnlocked stops any further spending and button updates. Unlocking the MagicColumn building
 * also turns on the dragon's fire attack.
 */
using BrateRex.Core.Bootstrap;
using BrateRex.Core.Events;
using BrateRex.Core.Utils;
using BrateRex.Loot;
using BrateRex.Stats;
using BrateRex.Units.Dragon;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BrateRex.UI
{
    /// <summary>
    /// Lock overlay for a building skill panel. Unlocking hides the overlay; unlocking MagicColumn also enables the dragon's fire attack.
    /// </summary>
    public sealed class BuildingSkillPanelUnlock : MonoBehaviour
    {
        [Header("Config")]
        [SerializeField]
        [Tooltip("Статы и shop-конфиг дракона.")]
        private DragonStatsSO _stats;

        [SerializeField]
        [Tooltip("Какое здание разблокирует эта панель.")]
        private DragonBuilding _building;

        [Header("References")]
        [SerializeField]
        [Tooltip("Overlay, скрывающий skill-кнопки до разблокировки.")]
        private GameObject _lockOverlay;

        [SerializeField]
        [Tooltip("Кнопка «Разблокировать». Если пусто — берётся с этого объекта.")]
        private Button _unlockButton;

        [SerializeField]
        [Tooltip("Текст цены разблокировки (опционально).")]
        private TextMeshProUGUI _priceLabel;

        [SerializeField]
        [Tooltip("Счётчик gold.")]
        private CoinCounter _coinCounter;

        [SerializeField]
        [Tooltip("Канал gold для обновления interactable.")]
        private IntEventChannelSO _counterChannel;

        private bool _isUnlocked;

        private void Awake()
        {
            // This fallback lets the component sit directly on the unlock button's GameObject.
            if (_unlockButton == null)
            {
                _unlockButton = GetComponent<Button>();
            }

            // The price label is written only here, so it shows the cost as it was at Awake.
            UpdatePriceLabel();
        }

        private void OnEnable()
        {
            // Handlers are added on enable and removed in OnDisable, so a disabled panel reacts to
            // neither clicks nor gold changes.
            if (_unlockButton != null)
            {
                _unlockButton.onClick.AddListener(HandleUnlock);
            }

            if (_counterChannel != null)
            {
                _counterChannel.Subscribe(HandleCoinsChanged);
            }
        }

        private void OnDisable()
        {
            if (_unlockButton != null)
            {
                _unlockButton.onClick.RemoveListener(HandleUnlock);
            }

            if (_counterChannel != null)
            {
                _counterChannel.Unsubscribe(HandleCoinsChanged);
            }
        }

        private void HandleUnlock()
        {
            if (_isUnlocked)
            {
                return;
            }

            if (_stats == null)
            {
                return;
            }

            int cost = _stats.GetUnlockGoldCost(_building);
            // A cost of zero or less unlocks for free and needs no coin counter. A positive cost
            // needs Spend to succeed; if it returns false, nothing changes and the panel stays
            // locked.
            if (cost > 0)
            {
                if (_coinCounter == null || !_coinCounter.Spend(cost))
                {
                    return;
                }
            }

            ApplyUnlock();
        }

        private void ApplyUnlock()
        {
            // The flag is set first, so later clicks and gold events are ignored.
            _isUnlocked = true;

            if (_lockOverlay != null)
            {
                _lockOverlay.SetActive(false);
            }

            if (_building == DragonBuilding.MagicColumn)
            {
                // If the locator returns no dragon, the overlay still hides but fire stays off.
                ServiceLocator.Get<PlayerDragon>()?.SetFireAttackEnabled(true);
            }

            if (_unlockButton != null)
            {
                // This stays off for good, because UpdateButtonState returns early once the panel
                // is unlocked.
                _unlockButton.interactable = false;
            }
        }

        private void HandleCoinsChanged(int currentCoins)
        {
            UpdateButtonState(currentCoins);
        }

        private void UpdateButtonState(int currentCoins)
        {
            if (_unlockButton == null || _stats == null || _isUnlocked)
            {
                return;
            }

            int cost = _stats.GetUnlockGoldCost(_building);
            // A free unlock can always be clicked, whatever the gold total.
            if (cost <= 0)
            {
                _unlockButton.interactable = true;
                return;
            }

            // For example, with a cost of 100, a total of 99 disables the button and a total of
            // 100 enables it.
            _unlockButton.interactable = currentCoins >= cost;
        }

        private void UpdatePriceLabel()
        {
            if (_priceLabel == null || _stats == null)
            {
                return;
            }

            int cost = _stats.GetUnlockGoldCost(_building);
            // A free unlock shows an empty label rather than "0".
            _priceLabel.text = cost > 0 ? cost.ToString() : string.Empty;
        }
    }
}
