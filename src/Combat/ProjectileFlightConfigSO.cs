using UnityEngine;

namespace BrateRex.Combat
{
    /// <summary>
    /// Параметры полёта снаряда стрелковых врагов.
    /// </summary>
    [CreateAssetMenu(fileName = "ProjectileFlightConfig", menuName = "Game/Combat/Projectile Flight Config")]
    public class ProjectileFlightConfigSO : ScriptableObject
    {
    }
}
