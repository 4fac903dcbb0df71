namespace BrateRex.Core.Pooling
{
    /// <summary>
    /// Реагирует на выдачу объекта из <see cref="MultiPool"/> и возврат в него.
    /// </summary>
    public interface IPoolable
    {
        /// <summary>Объект выдан из пула и активирован.</summary>
        void OnSpawn();

        /// <summary>Объект возвращается в пул (перед деактивацией).</summary>
        void OnDespawn();
    }
}
