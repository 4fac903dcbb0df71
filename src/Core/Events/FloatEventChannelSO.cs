using UnityEngine;

namespace BrateRex.Core.Events
{
    /// <summary>Канал событий с дробным значением.</summary>
    [CreateAssetMenu(fileName = "FloatEventChannel", menuName = "Game/Events/Float Event Channel")]
    public class FloatEventChannelSO : EventChannelSO<float>
    {
    }
}
