using UnityEngine;

namespace BrateRex.UI
{
    /// <summary>
    /// Stores runtime screen-space target state for cursor and off-screen pointer UI.
    /// </summary>
    [CreateAssetMenu(fileName = "TargetUiState", menuName = "Game/UI/Target UI State")]
    public class TargetUiStateSO : ScriptableObject
    {
        /// <summary>
        /// Whether any target is currently known.
        /// </summary>
        public bool HasTarget { get; private set; }

        /// <summary>
        /// Whether the target is currently inside the visible camera viewport.
        /// </summary>
        public bool IsVisible { get; private set; }

        /// <summary>
        /// Target position in screen coordinates.
        /// </summary>
        public Vector2 ScreenPosition { get; private set; }

        /// <summary>
        /// Sets the current target state.
        /// </summary>
        /// <param name="isVisible">Whether the target is visible on screen.</param>
        /// <param name="screenPosition">Target position in screen coordinates.</param>
        public void SetState(bool isVisible, Vector2 screenPosition)
        {
            // Any call marks a target as present; an off-screen target is expressed by isVisible =
            // false, not by clearing.
            HasTarget = true;
            IsVisible = isVisible;
            ScreenPosition = screenPosition;
        }

        /// <summary>
        /// Clears the current target state.
        /// </summary>
        public void ClearState()
        {
            HasTarget = false;
            IsVisible = false;
            // Vector2.zero is also a valid screen coordinate, so callers must test HasTarget
            // rather than the position.
            ScreenPosition = Vector2.zero;
        }
    }
}
