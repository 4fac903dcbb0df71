using System;
using UnityEngine;

namespace BrateRex.Core.Events
{
    /// <summary>
    /// Канал событий: издатель вызывает Raise, подписчики получают значение.
    /// </summary>
    public abstract class EventChannelSO<T> : ScriptableObject
    {
        private event Action<T> _raised;

        /// <summary>Рассылает значение всем подписчикам.</summary>
        public void Raise(T value)
        {
            _raised?.Invoke(value);
        }

        /// <summary>Подписывает обработчик.</summary>
        public void Subscribe(Action<T> listener)
        {
            _raised += listener;
        }

        /// <summary>Отписывает обработчик.</summary>
        public void Unsubscribe(Action<T> listener)
        {
            _raised -= listener;
        }
    }
}
