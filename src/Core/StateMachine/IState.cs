namespace BrateRex.Core.StateMachine
{
    /// <summary>
    /// Состояние игры: вход, тик каждый кадр, выход.
    /// </summary>
    public interface IState
    {
        /// <summary>Вызывается при входе в состояние.</summary>
        void Enter();

        /// <summary>Вызывается каждый кадр, пока состояние активно.</summary>
        void Tick();

        /// <summary>Вызывается при выходе из состояния.</summary>
        void Exit();
    }
}
