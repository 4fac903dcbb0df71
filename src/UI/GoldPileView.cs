/*
 * Listens to an integer gold balance channel and shows one sprite on a SpriteRenderer, picking the
 * tier with the highest threshold the balance reaches. With zero or negative gold, or a balance
 * below every threshold, the renderer is disabled. _activeTierIndex remembers the current tier so
 * the sprite is reassigned only when the tier changes. HidePile resets it to -1, so the first
 * event after enabling always applies.
 */
using BrateRex.Core.Events;
using UnityEngine;

namespace BrateRex.UI
{
    /// <summary>
    /// Спрайт «кучи монет» на здании. Показывается только если есть золото;
    /// чем больше золота — тем «больше» спрайт по выбранному порогу.
    /// </summary>
    public sealed class GoldPileView : MonoBehaviour
    {
        [System.Serializable]
        private struct GoldPileTier
        {
            [Min(1), Tooltip("Показать этот спрайт, если баланс золота >= порога.")]
            public int minAmount;
            [Tooltip("Спрайт кучи для этого уровня.")]
            public Sprite sprite;
        }

        [SerializeField, Tooltip("Канал события — текущий баланс золота.")]
        private IntEventChannelSO _goldChannel;

        [SerializeField, Tooltip("SpriteRenderer на этом же объекте.")]
        private SpriteRenderer _spriteRenderer;
        [SerializeField, Tooltip("Уровни кучи: спрайт показывается, если gold >= minAmount.")]
        private GoldPileTier[] _tiers;

        private int _activeTierIndex = -1;

        private void Awake()
        {
            HidePile();
        }

        private void OnEnable()
        {
            // Resets to hidden on each enable; the pile then stays hidden until the channel
            // delivers a balance.
            HidePile();

            if (_goldChannel != null)
            {
                _goldChannel.Subscribe(HandleGoldChanged);
            }
        }

        private void OnDisable()
        {
            if (_goldChannel != null)
            {
                _goldChannel.Unsubscribe(HandleGoldChanged);
            }
        }

        private void HandleGoldChanged(int gold)
        {
            int nextTierIndex = ResolveTierIndex(gold);

            if (nextTierIndex == _activeTierIndex)
            {
                return;
            }

            _activeTierIndex = nextTierIndex;

            if (nextTierIndex < 0)
            {
                HidePile();
                return;
            }

            // _spriteRenderer is used without a null check here and in HidePile, so it has to be
            // assigned.
            _spriteRenderer.sprite = _tiers[nextTierIndex].sprite;
            _spriteRenderer.enabled = true;
        }

        private void HidePile()
        {
            _activeTierIndex = -1;
            _spriteRenderer.sprite = null;
            _spriteRenderer.enabled = false;
        }

        private int ResolveTierIndex(int gold)
        {
            if (gold <= 0)
            {
                return -1;
            }

            // Scans from the last tier down and returns the first one whose minAmount the gold
            // reaches, so tiers are expected in ascending order of minAmount. For example, with
            // thresholds 1, 50 and 200 and gold 120, index 2 fails (120 < 200) and index 1 passes,
            // returning 1.
            for (int i = _tiers.Length - 1; i >= 0; i--)
            {
                if (gold >= _tiers[i].minAmount)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
