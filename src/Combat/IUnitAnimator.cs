namespace BrateRex.Combat
{
    /// <summary>
    /// Аниматор юнита, который умеет сбрасываться в исходное состояние.
    /// </summary>
    public interface IUnitAnimator
    {
        /// <summary>Сбрасывает анимацию в исходное состояние.</summary>
        void ResetState();
    }
}
