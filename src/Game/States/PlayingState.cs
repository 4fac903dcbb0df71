using BrateRex.Core.StateMachine;

namespace BrateRex.Game.States
{
    /// <summary>
    /// Placeholder state used while the game is in active play.
    /// </summary>
    public class PlayingState : IState
    {
        /// <summary>
        /// Initializes a placeholder state.
        /// </summary>
        public PlayingState()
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
}
