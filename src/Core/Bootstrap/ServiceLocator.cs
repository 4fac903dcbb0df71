using System;
using System.Collections.Generic;

namespace BrateRex.Core.Bootstrap
{
    /// <summary>
    /// Один экземпляр на тип. Новая регистрация заменяет старую (перезагрузка сцены).
    /// </summary>
    public static class ServiceLocator
    {
        private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        /// <summary>Регистрирует сервис, заменяя прежний того же типа.</summary>
        public static void Register<T>(T service) where T : class
        {
            _services[typeof(T)] = service;
        }

        /// <summary>Снимает регистрацию, только если зарегистрирован именно этот экземпляр.</summary>
        public static void Unregister<T>(T service) where T : class
        {
            if (_services.TryGetValue(typeof(T), out object current) && ReferenceEquals(current, service))
            {
                _services.Remove(typeof(T));
            }
        }

        /// <summary>Зарегистрированный сервис или null (нет, либо Unity-объект уничтожен).</summary>
        public static T Get<T>() where T : class
        {
            if (!_services.TryGetValue(typeof(T), out object obj))
            {
                return null;
            }

            if (obj is UnityEngine.Object u && u == null)
            {
                return null;
            }

            return obj as T;
        }
    }
}
