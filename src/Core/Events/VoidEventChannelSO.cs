/*
 * A ScriptableObject asset that relays a parameterless notification: publishers call Raise, and
 * each handler added with Subscribe runs until it is removed with Unsubscribe.
 */
using System;
using UnityEngine;

namespace BrateRex.Core.Events
{
    /// <summary>Канал событий без значения.</summary>
    [CreateAssetMenu(fileName = "VoidEventChannel", menuName = "Game/Events/Void Event Channel")]
    public class VoidEventChannelSO : ScriptableObject
    {
        private event Action _raised;

        /// <summary>Оповещает всех подписчиков.</summary>
        public void Raise()
        {
            // With no subscribers, the null-conditional call does nothing.
            _raised?.Invoke();
        }

        /// <summary>Подписывает обработчик.</summary>
        public void Subscribe(Action listener)
        {
            _raised += listener;
        }

        /// <summary>Отписывает обработчик.</summary>
        public void Unsubscribe(Action listener)
        {
            _raised -= listener;
        }
    }
}
