/*
 * Reuses GameObject instances per prefab. Each prefab key maps to a stack of inactive instances,
 * and a set tracks which instances are sitting in a stack right now. Register only creates empty
 * stacks, and PrewarmAll fills each registered prefab's stack with _prewarmPerType inactive
 * copies. Get pops or instantiates an instance and calls OnSpawn on its IPoolable components,
 * while Release calls OnDespawn, deactivates the instance and pushes it back. An instance must be
 * released under the same prefab it was obtained with, because instances are never mapped back to
 * prefabs.
 */
using System.Collections;
using System.Collections.Generic;
using BrateRex.Stats;
using UnityEngine;

namespace BrateRex.Core.Pooling
{
    /// <summary>
    /// Пул с ключом по префабу: выдаёт неактивный экземпляр или создаёт новый под родителем.
    /// </summary>
    public class MultiPool
    {
        private readonly Transform _parent;
        private readonly int _prewarmPerType;
        private readonly Dictionary<GameObject, Stack<GameObject>> _free = new Dictionary<GameObject, Stack<GameObject>>();
        /// <summary>
        /// Holds exactly the instances that are now in a free stack; Release checks it so a second
        /// return of the same object is ignored.
        /// </summary>
        private readonly HashSet<GameObject> _pooled = new HashSet<GameObject>();

        /// <summary>Создаёт пул: экземпляры создаются под <paramref name="parent"/>.</summary>
        public MultiPool(Transform parent, int prewarmPerType)
        {
            _parent = parent;
            _prewarmPerType = prewarmPerType;
        }

        /// <summary>Регистрирует префаб врага.</summary>
        public void Register(EnemyDefinitionSO definition)
        {
            Register(definition != null ? definition.Prefab : null);
        }

        /// <summary>Регистрирует префаб (для прогрева).</summary>
        public void Register(GameObject prefab)
        {
            if (prefab != null)
            {
                GetFreeList(prefab);
            }
        }

        /// <summary>Создаёт заранее неактивные экземпляры каждого префаба, кадр паузы после каждых perFrame.</summary>
        public IEnumerator PrewarmAll(int perFrame)
        {
            perFrame = Mathf.Max(1, perFrame);
            int created = 0;
            // The key list is copied so that a Register call made while the coroutine is paused
            // between frames cannot break the loop; such prefabs are not prewarmed in this run.
            var prefabs = new List<GameObject>(_free.Keys);
            foreach (GameObject prefab in prefabs)
            {
                for (int i = 0; i < _prewarmPerType; i++)
                {
                    GameObject instance = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity, _parent);
                    instance.SetActive(false);
                    GetFreeList(prefab).Push(instance);
                    _pooled.Add(instance);

                    // With perFrame 5 and three prefabs of 4 copies each, 12 instances are created
                    // and the coroutine pauses after the 5th and the 10th.
                    if (++created % perFrame == 0)
                    {
                        yield return null;
                    }
                }
            }
        }

        /// <summary>Выдаёт врага по дефиниции.</summary>
        public GameObject Get(EnemyDefinitionSO definition, Vector3 position, Quaternion rotation)
        {
            return Get(definition != null ? definition.Prefab : null, position, rotation);
        }

        /// <summary>Выдаёт экземпляр префаба в точке, активирует и вызывает OnSpawn.</summary>
        public GameObject Get(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            if (prefab == null)
            {
                return null;
            }

            Stack<GameObject> free = GetFreeList(prefab);
            GameObject instance = null;
            // Popped entries that compare equal to null, such as pooled objects destroyed
            // elsewhere, are skipped until a live one turns up or the stack is empty.
            while (instance == null && free.Count > 0)
            {
                instance = free.Pop();
                _pooled.Remove(instance);
            }

            if (instance == null)
            {
                instance = Object.Instantiate(prefab, position, rotation, _parent);
            }

            // Position and rotation are set again because a reused instance is still where it was
            // released.
            instance.transform.position = position;
            instance.transform.rotation = rotation;
            instance.SetActive(true);
            foreach (IPoolable poolable in instance.GetComponentsInChildren<IPoolable>(true))
            {
                poolable.OnSpawn();
            }

            return instance;
        }

        /// <summary>Возвращает врага в пул.</summary>
        public void Release(EnemyDefinitionSO definition, GameObject instance)
        {
            Release(definition != null ? definition.Prefab : null, instance);
        }

        /// <summary>Вызывает OnDespawn, деактивирует и возвращает в пул. Повторный возврат игнорируется.</summary>
        public void Release(GameObject prefab, GameObject instance)
        {
            if (prefab == null || instance == null || _pooled.Contains(instance))
            {
                return;
            }

            foreach (IPoolable poolable in instance.GetComponentsInChildren<IPoolable>(true))
            {
                poolable.OnDespawn();
            }

            instance.SetActive(false);
            // GetFreeList creates a stack for a prefab that was never registered, so an instance
            // released under an unknown key is still pooled.
            GetFreeList(prefab).Push(instance);
            _pooled.Add(instance);
        }

        private Stack<GameObject> GetFreeList(GameObject prefab)
        {
            if (!_free.TryGetValue(prefab, out Stack<GameObject> free))
            {
                free = new Stack<GameObject>();
                _free[prefab] = free;
            }

            return free;
        }
    }
}
