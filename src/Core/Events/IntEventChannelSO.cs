using UnityEngine;

namespace BrateRex.Core.Events
{
    /// <summary>Канал событий с целым значением.</summary>
    [CreateAssetMenu(fileName = "IntEventChannel", menuName = "Game/Events/Int Event Channel")]
    public class IntEventChannelSO : EventChannelSO<int>
    {
    }
}
