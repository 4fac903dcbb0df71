/*
 * A one-time purchase control. Clicking the buy button spends the configured price from the coin
 * counter, recolors a target image and the buy button, disables the buy button and makes a second
 * button interactable. Awake resolves the buy button and both images, locks the second button and
 * writes the price label. OnEnable and OnDisable pair the click listener with the coin-channel
 * subscription. Until the purchase, each coin change on the channel enables the buy button only
 * when the balance covers the price. After it, the _isPurchased flag makes both handlers return
 * early.
 */
using BrateRex.Core.Events;
using BrateRex.Loot;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace BrateRex.Shop
{
    /// <summary>
    /// Кнопка покупки, открывающая другие кнопки (напр. огонь дракона).
    /// </summary>
    public sealed class PurchaseButton : MonoBehaviour
    {
        [Header("References")]
        [SerializeField]
        [Tooltip("Счётчик монет, откуда списываются деньги.")]
        private CoinCounter _counter;

        [SerializeField]
        [Tooltip("Кнопка покупки (эта кнопка).")]
        private Button _buyButton;

        [SerializeField]
        [Tooltip("Кнопка которая станет доступной после покупки.")]
        private Button _unlockButton;

        [Header("Visuals")]
        [SerializeField]
        [Tooltip("Объект которому сменится цвет после покупки.")]
        private Image _targetImage;

        [SerializeField]
        [Tooltip("Текст цены на кнопке.")]
        private TextMeshProUGUI _priceLabel;

        [Header("Config")]
        [SerializeField]
        [Tooltip("Настройки покупки. Создать: BrateRex → Shop → Purchase Config.")]
        private PurchaseConfigSO _config;

        [Header("Events")]
        [SerializeField]
        [Tooltip("Канал для обновления счётчика монет в UI.")]
        private IntEventChannelSO _counterChannel;

        /// <summary>
        /// Image on the buy button, looked up once in Awake. It is null when the button has no
        /// Image, and then its recoloring is skipped.
        /// </summary>
        private Image _buttonImage;
        private Image _unlockButtonImage;
        /// <summary>
        /// Set only in ApplyPurchase and never cleared, so one component instance completes at most
        /// one purchase.
        /// </summary>
        private bool _isPurchased;

        private void Awake()
        {
            if (_buyButton == null)
            {
                // If nothing is assigned in the inspector, the Button on this same object is used.
                _buyButton = GetComponent<Button>();
            }

            if (_buyButton != null)
            {
                _buttonImage = _buyButton.GetComponent<Image>();
            }

            if (_unlockButton != null)
            {
                _unlockButtonImage = _unlockButton.GetComponent<Image>();
                // The second button starts locked only when a config is assigned, because
                // SetUnlockButtonLocked returns early without one.
                SetUnlockButtonLocked();
            }

            // The label is written once from the config, before any click.
            UpdatePriceLabel();
        }

        private void OnEnable()
        {
            if (_buyButton != null)
            {
                // Adding here and removing in OnDisable keeps one listener per enabled period, so
                // re-enabling does not double-fire HandlePurchase.
                _buyButton.onClick.AddListener(HandlePurchase);
            }

            if (_counterChannel != null)
            {
                _counterChannel.Subscribe(HandleCounterChanged);
            }
        }

        private void OnDisable()
        {
            if (_buyButton != null)
            {
                _buyButton.onClick.RemoveListener(HandlePurchase);
            }

            if (_counterChannel != null)
            {
                _counterChannel.Unsubscribe(HandleCounterChanged);
            }
        }

        private void HandlePurchase()
        {
            // Clicks after a completed purchase do nothing.
            if (_isPurchased)
            {
                return;
            }

            if (_counter == null || _config == null)
            {
                return;
            }

            // Example: with price 100 and 99 coins, this returns before anything is spent.
            if (_counter.Count < _config.Price)
            {
                return;
            }

            // Coins are spent only after the balance check passes, and then the visuals and unlock
            // are applied.
            _counter.Spend(_config.Price);
            ApplyPurchase();
        }

        private void ApplyPurchase()
        {
            // Setting the flag first stops HandleCounterChanged from making the buy button
            // interactable again.
            _isPurchased = true;

            if (_targetImage != null)
            {
                _targetImage.color = _config.PurchasedColor;
            }

            if (_buttonImage != null)
            {
                _buttonImage.color = _config.ButtonPurchasedColor;
            }

            if (_buyButton != null)
            {
                _buyButton.interactable = false;
            }

            SetUnlockButtonUnlocked();
        }

        private void SetUnlockButtonLocked()
        {
            if (_unlockButton == null || _config == null)
            {
                return;
            }

            _unlockButton.interactable = false;

            if (_unlockButtonImage != null)
            {
                _unlockButtonImage.color = _config.UnlockButtonLockedColor;
            }
        }

        private void SetUnlockButtonUnlocked()
        {
            if (_unlockButton == null || _config == null)
            {
                return;
            }

            _unlockButton.interactable = true;

            if (_unlockButtonImage != null)
            {
                _unlockButtonImage.color = _config.UnlockButtonUnlockedColor;
            }
        }

        private void HandleCounterChanged(int currentCoins)
        {
            if (_isPurchased || _config == null)
            {
                return;
            }

            if (_buyButton != null)
            {
                // Example: with price 100, 120 coins enable the button and 80 disable it. Before
                // the first channel event, the button keeps its inspector state.
                _buyButton.interactable = currentCoins >= _config.Price;
            }
        }

        private void UpdatePriceLabel()
        {
            if (_priceLabel != null && _config != null)
            {
                _priceLabel.text = _config.Price.ToString();
            }
        }
    }
}
