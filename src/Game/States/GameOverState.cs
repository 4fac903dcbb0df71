using BrateRex.Core.StateMachine;

namespace BrateRex.Game.States
{
    /// <summary>
    /// Game over state: freezes the simulation while the death screen is shown.
    /// </summary>
    public sealed class GameOverState : IState
    {
        private readonly GameController _controller;

        /// <summary>
        /// Constructs a game-over state bound to the controller.
        /// </summary>
        public GameOverState(GameController controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// Pauses time on entry.
        /// </summary>
        public void Enter()
        {
            // Time.timeScale is global, so a value of 0 stops scaled time and physics for every
            // object. Anything that must keep animating on the death screen needs unscaled time.
            UnityEngine.Time.timeScale = 0f;
        }

        /// <summary>
        /// No per-frame work while paused.
        /// </summary>
        public void Tick()
        {
        }

        /// <summary>
        /// Resumes time on exit.
        /// </summary>
        public void Exit()
        {
            // Always restores 1 rather than the value held before Enter, so any earlier
            // slow-motion value is not brought back.
            UnityEngine.Time.timeScale = 1f;
        }
    }
}
