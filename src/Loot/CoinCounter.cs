/*
 * Tracks the player's coin total. Values arriving on the collected channel are added, and Spend
 * subtracts. Every change, and the first Start, publishes the current total on the gold channel.
 */
using BrateRex.Core.Events;
using UnityEngine;

namespace BrateRex.Loot
{
    /// <summary>
    /// Золото игрока. Каждое изменение поднимается в канал золота.
    /// </summary>
    public class CoinCounter : MonoBehaviour
    {
        [Tooltip("Канал подбора лута: приходит стоимость подобранной монеты.")]
        [SerializeField] private IntEventChannelSO _collectedChannel;

        [Tooltip("Канал золота: сюда поднимается текущее количество монет.")]
        [SerializeField] private IntEventChannelSO _goldChannel;

        /// <summary>
        /// Текущее количество монет.
        /// </summary>
        public int Count { get; private set; }

        private void OnEnable()
        {
            if (_collectedChannel != null)
                _collectedChannel.Subscribe(HandleCollected);
        }

        private void OnDisable()
        {
            if (_collectedChannel != null)
                _collectedChannel.Unsubscribe(HandleCollected);
        }

        private void Start()
        {
            // Publishing in Start gives listeners the current total even before any change has
            // happened.
            RaiseGold();
        }

        /// <summary>
        /// Списывает amount монет. false, если монет не хватает (ничего не списано).
        /// </summary>
        public bool Spend(int amount)
        {
            // Zero or negative amounts succeed without changing Count or raising the channel.
            if (amount <= 0)
                return true;

            // With Count 30, Spend(40) returns false and leaves Count at 30, while Spend(30)
            // leaves it at 0.
            if (amount > Count)
                return false;

            Count -= amount;
            RaiseGold();
            return true;
        }

        private void HandleCollected(int value)
        {
            Count += value;
            RaiseGold();
        }

        private void RaiseGold()
        {
            if (_goldChannel != null)
                _goldChannel.Raise(Count);
        }
    }
}
