using UnityEngine;

namespace BrateRex.UI
{
    /// <summary>Окно UI, которое поднимается поверх остальных при показе панели здания.</summary>
    public class TargetUiWindow2D : MonoBehaviour
    {
    }
}
