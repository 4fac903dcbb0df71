/*
 * Drops a random number of coins for a loot table from a MultiPool parented to this object, then
 * binds and launches each coin. Each coin's Bind call receives this spawner and the prefab it was
 * taken with, and Release gives that same pair back to the pool.
 */
using BrateRex.Core.Pooling;
using UnityEngine;

namespace BrateRex.Loot
{
    /// <summary>
    /// Выбрасывает монеты по таблице лута из пула и принимает их обратно.
    /// </summary>
    public class LootSpawner : MonoBehaviour
    {
        [Tooltip("Магнит подбора; на его объекте лежит LootMotionDriver.")]
        [SerializeField] private LootMagnet _magnet;

        [Tooltip("Параметры подброса, падения и отскока монет.")]
        [SerializeField] private LootLaunchConfigSO _launchConfig;

        private MultiPool _pool;

        private void Awake()
        {
            // The pool exists only after Awake, so Drop and Release both need Awake to have run
            // first.
            _pool = new MultiPool(transform, 0);
        }

        /// <summary>
        /// Выбрасывает из точки position случайное (MinCount..MaxCount) число монет таблицы.
        /// </summary>
        public void Drop(LootTableSO table, Vector3 position)
        {
            if (table == null || table.CoinPrefab == null)
                return;

            GameObject prefab = table.CoinPrefab;
            // The driver is looked up once per drop and shared by every coin; it is null when no
            // magnet is set.
            LootMotionDriver driver = _magnet != null ? _magnet.GetComponent<LootMotionDriver>() : null;
            // With a SpreadAngle of 60, each coin gets an angle in the range -30 to 30; without a
            // config, every coin gets 0.
            float halfSpread = _launchConfig != null ? _launchConfig.SpreadAngle * 0.5f : 0f;
            // The integer Random.Range excludes its upper bound, so the +1 makes MaxCount
            // inclusive: Min 1 and Max 3 give 1, 2 or 3 coins.
            int count = Random.Range(table.MinCount, table.MaxCount + 1);
            for (int i = 0; i < count; i++)
            {
                GameObject instance = _pool.Get(prefab, position, Quaternion.identity);
                LootCollectible coin = instance.GetComponent<LootCollectible>();
                // An instance without LootCollectible goes straight back to the pool, but it still
                // counts toward count.
                if (coin == null)
                {
                    _pool.Release(prefab, instance);
                    continue;
                }

                coin.Bind(this, prefab, _magnet, _launchConfig, driver);
                coin.StartDrop(Random.Range(-halfSpread, halfSpread));
            }
        }

        /// <summary>
        /// Возвращает монету в пул.
        /// </summary>
        public void Release(GameObject prefab, GameObject instance)
        {
            _pool.Release(prefab, instance);
        }
    }
}
