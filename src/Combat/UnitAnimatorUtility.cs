using UnityEngine;

namespace BrateRex.Combat
{
    /// <summary>
    /// Помощник поиска <see cref="IUnitAnimator"/> на юните.
    /// </summary>
    public static class UnitAnimatorUtility
    {
        /// <summary>Аниматор на юните или его детях; <c>null</c>, если нет.</summary>
        public static IUnitAnimator FindOn(Component unit)
        {
            return unit != null ? unit.GetComponentInChildren<IUnitAnimator>(true) : null;
        }
    }
}
