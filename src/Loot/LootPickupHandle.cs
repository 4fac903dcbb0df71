using UnityEngine;

namespace BrateRex.Loot
{
    /// <summary>
    /// Связывает коллайдер подбора с монетой.
    /// </summary>
    public class LootPickupHandle : MonoBehaviour
    {
        [Tooltip("Монета, которую магнит подбирает через этот коллайдер.")]
        [SerializeField] private LootCollectible _collectible;

        /// <summary>
        /// Монета этой ручки.
        /// </summary>
        public LootCollectible Collectible => _collectible;
    }
}
