/*
 * A leveled upgrade button for one dragon stat track. Each click reads the row for the current
 * level from the stats asset, spends its gold cost, advances the level and sends the row's value
 * to the PlayerDragon as the new absolute stat. The coins are charged here, not by the dragon.
 * Level and max state live only in this component and restart at 0 on Awake. The coin channel
 * keeps the button's interactable state in step with the balance, and UpdateUI rewrites the level
 * and price labels after each purchase.
 */
using BrateRex.Core.Bootstrap;
using BrateRex.Core.Events;
using BrateRex.Loot;
using BrateRex.Stats;
using BrateRex.Units.Dragon;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace BrateRex.Upgrades
{
    /// <summary>
    /// Кнопка улучшения параметра дракона.
    /// </summary>
    public sealed class UpgradeButton : MonoBehaviour
    {
        [Header("References")]
        [SerializeField]
        [Tooltip("Счётчик монет.")]
        private CoinCounter _coinCounter;

        [SerializeField]
        [Tooltip("Кнопка улучшения. Если пусто — берётся с этого объекта.")]
        private Button _button;

        [SerializeField]
        [Tooltip("Текст уровня.")]
        private TextMeshProUGUI _levelText;

        [SerializeField]
        [Tooltip("Текст цены.")]
        private TextMeshProUGUI _priceText;

        [Header("Config")]
        [SerializeField]
        [Tooltip("Статы и shop-конфиг дракона.")]
        private DragonStatsSO _stats;

        [SerializeField]
        [Tooltip("Какой трек апгрейда использует эта кнопка.")]
        private DragonUpgradeTrack _track;

        [Header("Events")]
        [SerializeField]
        [Tooltip("Канал для отслеживания монет.")]
        private IntEventChannelSO _counterChannel;

        [Header("Format")]
        [SerializeField]
        [Tooltip("Формат текста уровня. {0} = уровень.")]
        private string _levelFormat = "Lv. {0}";

        [SerializeField]
        [Tooltip("Формат текста цены. {0} = цена.")]
        private string _priceFormat = "{0}";

        [SerializeField]
        [Tooltip("Текст когда достигнут максимум.")]
        private string _maxLevelText = "MAX";

        private int _currentLevel;
        private bool _isMaxed;
        private bool _hasValidTrack;

        /// <summary>Текущий уровень трека.</summary>
        public int CurrentLevel => _currentLevel;

        private void Awake()
        {
            if (_button == null)
            {
                _button = GetComponent<Button>();
            }

            _currentLevel = 0;
            _isMaxed = false;
            // A track is usable only with a stats asset and a max level above 0; otherwise the
            // button's object is deactivated.
            _hasValidTrack = _stats != null && _stats.GetMaxLevel(_track) > 0;

            if (!_hasValidTrack && _button != null)
            {
                _button.gameObject.SetActive(false);
            }

            UpdateUI();
        }

        private void OnEnable()
        {
            if (_button != null)
            {
                _button.onClick.AddListener(HandleUpgrade);
            }

            if (_counterChannel != null)
            {
                _counterChannel.Subscribe(HandleCoinsChanged);
            }
        }

        private void OnDisable()
        {
            if (_button != null)
            {
                _button.onClick.RemoveListener(HandleUpgrade);
            }

            if (_counterChannel != null)
            {
                _counterChannel.Unsubscribe(HandleCoinsChanged);
            }
        }

        private void HandleUpgrade()
        {
            if (_isMaxed || !_hasValidTrack)
            {
                return;
            }

            if (_coinCounter == null || _stats == null)
            {
                return;
            }

            // The row at index _currentLevel is the next level to buy, so level 0 buys the first
            // row. A missing row ends the click without spending.
            if (!_stats.TryGetLevelRow(_track, _currentLevel, out UpgradeLevelRow row))
            {
                return;
            }

            // Here the result of Spend gates the upgrade, so a failed spend leaves the level and
            // the stats unchanged.
            if (!_coinCounter.Spend(row.GoldCost))
            {
                return;
            }

            _currentLevel++;
            // Example: with max level 3, buying at level 2 makes the level 3, sets _isMaxed, and
            // UpdateUI then shows the max text and disables the button.
            CheckMaxLevel();

            // Applied after coins are spent and the level advances; if no PlayerDragon is
            // registered, the call is skipped but the spend stands.
            ServiceLocator.Get<PlayerDragon>()?.ApplyStatUpgrade(_track, row.Value);

            UpdateUI();
        }

        private void HandleCoinsChanged(int currentCoins)
        {
            UpdateButtonState(currentCoins);
        }

        private void CheckMaxLevel()
        {
            if (_stats == null) return;
            if (_currentLevel >= _stats.GetMaxLevel(_track))
            {
                _isMaxed = true;
            }
        }

        private void UpdateUI()
        {
            UpdateLevelText();
            UpdatePriceText();
            // With no counter, the balance is treated as 0, so the button is enabled only for a
            // cost of 0.
            UpdateButtonState(_coinCounter != null ? _coinCounter.Count : 0);
        }

        private void UpdateLevelText()
        {
            if (_levelText == null)
            {
                return;
            }

            // Example: the format "Lv. {0}" at level 2 gives "Lv. 2".
            _levelText.text = string.Format(_levelFormat, _currentLevel);
        }

        private void UpdatePriceText()
        {
            if (_priceText == null)
            {
                return;
            }

            if (_isMaxed)
            {
                _priceText.text = _maxLevelText;
                return;
            }

            // A level with no row also shows the max text, even when _isMaxed is still false.
            if (_stats == null || !_stats.TryGetLevelRow(_track, _currentLevel, out UpgradeLevelRow row))
            {
                _priceText.text = _maxLevelText;
                return;
            }

            _priceText.text = string.Format(_priceFormat, row.GoldCost);
        }

        private void UpdateButtonState(int currentCoins)
        {
            if (_button == null || _stats == null || !_hasValidTrack)
            {
                return;
            }

            if (_isMaxed)
            {
                _button.interactable = false;
                return;
            }

            if (!_stats.TryGetLevelRow(_track, _currentLevel, out UpgradeLevelRow row))
            {
                _button.interactable = false;
                return;
            }

            // Example: a cost of 50 with 49 coins disables the button, and 50 coins enables it.
            _button.interactable = currentCoins >= row.GoldCost;
        }
    }
}
