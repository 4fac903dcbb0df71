/*
 * Asset holding the data a PurchaseButton reads: the price it checks and spends, plus the colors
 * for the target image and buy button after purchase and for the unlock button before and after.
 * Properties are set in the inspector and are read-only in code.
 */
using UnityEngine;

namespace BrateRex.Shop
{
    [CreateAssetMenu(fileName = "PurchaseConfig", menuName = "BrateRex/Shop/Purchase Config")]
    public class PurchaseConfigSO : ScriptableObject
    {
        [field: Header("Price")]
        [field: SerializeField]
        [field: Min(0)]
        [field: Tooltip("Цена покупки.")]
        public int Price { get; private set; } = 100;

        [field: Header("Target Object Colors")]
        [field: SerializeField]
        [field: Tooltip("Цвет объекта после покупки.")]
        public Color PurchasedColor { get; private set; } = Color.green;

        [field: Header("Buy Button Colors")]
        [field: SerializeField]
        [field: Tooltip("Цвет кнопки покупки после покупки.")]
        public Color ButtonPurchasedColor { get; private set; } = Color.gray;

        [field: Header("Unlock Button Colors")]
        [field: SerializeField]
        [field: Tooltip("Цвет разблокируемой кнопки когда она недоступна.")]
        public Color UnlockButtonLockedColor { get; private set; } = Color.gray;

        [field: SerializeField]
        [field: Tooltip("Цвет разблокируемой кнопки когда она доступна.")]
        public Color UnlockButtonUnlockedColor { get; private set; } = Color.white;
    }
}
