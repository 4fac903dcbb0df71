using BrateRex.Core.StateMachine;

namespace BrateRex.Game.States
{
    /// <summary>
    /// Initial placeholder state for the bootstrap flow.
    /// </summary>
    public class BootState : IState
    {
        /// <summary>
        /// Initializes a boot state.
        /// </summary>
        public BootState()
        {
        }

        /// <summary>
        /// Enters the state.
        /// </summary>
        public void Enter()
        {
        }

        /// <summary>
        /// Ticks the state.
        /// </summary>
        public void Tick()
        {
        }

        /// <summary>
        /// Exits the state.
        /// </summary>
        public void Exit()
        {
        }
    }

    /// <summary>
    /// Ending state: slideshow overlay until return to menu.
    /// </summary>
    public sealed class EndingState : IState
    {
        /// <summary>
        /// Enters ending.
        /// </summary>
        public void Enter()
        {
        }

        /// <summary>
        /// Ticks while slideshow runs.
        /// </summary>
        public void Tick()
        {
        }

        /// <summary>
        /// Restores timescale.
        /// </summary>
        public void Exit()
        {
            // Time.timeScale is global and persists across states and scene loads. Leaving the
            // ending restores normal speed even though Enter never changes it, so no pause carries
            // into whatever state comes next.
            UnityEngine.Time.timeScale = 1f;
        }
    }
}
