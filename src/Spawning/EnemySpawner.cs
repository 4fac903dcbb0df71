/*
 * Spawns a single enemy type. Awake builds a MultiPool for the config's enemy definition, and
 * Start prewarms it over several frames. A coroutine then spawns batches whose size and following
 * interval come from the config's tier row for the seconds since the first successful spawn.
 * GameOver and EndingStarted from the GameController set a stop flag, freeze the elapsed time and
 * end the loop. Each spawned EnemyUnit gets callbacks into this spawner for pool release, loot
 * drops and an optional attack sound. Starting a new loop resets the clock, so tiers begin again
 * at the first row.
 */
using UnityEngine;
using System.Collections;
using BrateRex.Audio;
using BrateRex.Core.Bootstrap;
using BrateRex.Core.Pooling;
using BrateRex.Game;
using BrateRex.Loot;
using BrateRex.Stats;
using BrateRex.Units.Enemy;

namespace BrateRex.Spawning
{
    /// <summary>
    /// Сам спавнит врагов через пул. Создаёт <see cref="MultiPool"/> для типа врага из конфига,
    /// берёт врага через pool.Get(definition, position), прогревает пул заранее.
    /// 
    /// Сразу по первому спавну ведётся один глобальный таймер (без зон/волн). Пачку врагов задаёт
    /// <see cref="SpawnConfigSO.SpawnTiers"/> по количеству секунд от первого спавна (шаг 20 сек).
    /// На GameOver и EndingStarted спавн останавливается; при повторном запуске цикла спавна
    /// таймер начинается заново.
    /// </summary>
    [DefaultExecutionOrder(50)]
    public class EnemySpawner : MonoBehaviour
    {
        [Tooltip("Конфиг спавна: тип врага, tier-таблица пачек и интервалов.")]
        [SerializeField] private SpawnConfigSO _spawnConfig;

        [Tooltip("Точка появления врага. Пусто — позиция этого объекта.")]
        [SerializeField] private Transform _spawnPoint;

        [Tooltip("Спавнер лута — дроп при смерти врага.")]
        [SerializeField] private LootSpawner _lootSpawner;

        [Tooltip("Сколько врагов каждого типа создать заранее (прогрев пула).")]
        [SerializeField] private int _prewarmPerType = 1;

        [Tooltip("Сколько объектов пула создавать за кадр при отложенном прогреве.")]
        [SerializeField] private int _prewarmObjectsPerFrame = 8;

        [Tooltip("Звук атаки врагов этого спавнера (кадр удара / выстрел).")]
        [SerializeField] private SfxBurstPlayer _attackSfx;

        /// <summary>
        /// Sentinel meaning no enemy has spawned yet in the current loop; elapsed time reads 0
        /// until then.
        /// </summary>
        private const float FirstSpawnNotStarted = -1f;

        private GameController _gameController;
        private MultiPool _pool;
        private Coroutine _spawnRoutine;
        private Coroutine _prewarmRoutine;
        private float _firstSpawnTimeSinceLevelLoad = FirstSpawnNotStarted;
        private bool _isStopped;
        /// <summary>
        /// Elapsed seconds frozen when gameplay stops, so tier lookups after the stop keep
        /// returning that moment's row.
        /// </summary>
        private float _elapsedAtStop;

        private void Awake()
        {
            InitializePool();
        }

        /// <summary>
        /// Unity runs the first OnEnable before Start, so binding and loop start run twice on
        /// startup. Unsubscribing before subscribing and the routine check keep the repeat from
        /// doubling anything. Prewarming starts only here, so it is not resumed if the object is
        /// re-enabled after a disable.
        /// </summary>
        private void Start()
        {
            BindGameController();
            TryStartSpawnLoop();

            if (_pool != null && _prewarmPerType > 0)
                _prewarmRoutine = StartCoroutine(PrewarmPools());
        }

        private void OnEnable()
        {
            BindGameController();
            TryStartSpawnLoop();
        }

        private void OnDisable()
        {
            StopSpawnLoop();

            if (_prewarmRoutine != null)
            {
                StopCoroutine(_prewarmRoutine);
                _prewarmRoutine = null;
            }

            if (_gameController != null)
            {
                _gameController.GameOver -= HandleGameplayStopped;
                _gameController.EndingStarted -= HandleGameplayStopped;
            }
        }

        /// <summary>
        /// Removing each handler before adding it keeps a single subscription however often this
        /// runs.
        /// </summary>
        private void BindGameController()
        {
            if (_gameController == null)
                _gameController = ServiceLocator.Get<GameController>();

            if (_gameController == null)
                return;

            _gameController.GameOver -= HandleGameplayStopped;
            _gameController.GameOver += HandleGameplayStopped;
            _gameController.EndingStarted -= HandleGameplayStopped;
            _gameController.EndingStarted += HandleGameplayStopped;

            // The stop flag mirrors the controller's state on every bind: re-enabling after game
            // over keeps spawning off, while re-enabling during play clears an earlier stop.
            _isStopped = _gameController.IsGameOver || _gameController.IsEnding;
        }

        /// <summary>
        /// Without a config no pool is created, and CanSpawn then stays false.
        /// </summary>
        private void InitializePool()
        {
            if (_spawnConfig == null)
                return;

            _pool = new MultiPool(transform, _prewarmPerType);
            _pool.Register(_spawnConfig.EnemyDefinition);
        }

        private IEnumerator PrewarmPools()
        {
            // At least one object per frame, even if the field is 0 or negative.
            int batch = Mathf.Max(1, _prewarmObjectsPerFrame);
            yield return _pool.PrewarmAll(batch);
            _prewarmRoutine = null;
        }

        private bool CanSpawn()
        {
            return !_isStopped && _spawnConfig != null && _spawnConfig.EnemyDefinition != null && _pool != null;
        }

        private void TryStartSpawnLoop()
        {
            // The routine handle check keeps a second loop from starting while one is running.
            if (_spawnRoutine != null || !CanSpawn())
                return;

            ResetSpawnTiming();
            _spawnRoutine = StartCoroutine(SpawnLoop());
        }

        private void ResetSpawnTiming()
        {
            _firstSpawnTimeSinceLevelLoad = FirstSpawnNotStarted;
            _elapsedAtStop = 0f;
        }

        private void StopSpawnLoop()
        {
            if (_spawnRoutine == null)
                return;

            StopCoroutine(_spawnRoutine);
            _spawnRoutine = null;
        }

        private void HandleGameplayStopped()
        {
            // GameOver and EndingStarted share this handler; the guard turns the second event into
            // a no-op.
            if (_isStopped)
                return;

            _isStopped = true;

            // Example: first spawn at 12 s since level load and a stop at 75 s give _elapsedAtStop
            // 63, and elapsed time then stays 63. If nothing had spawned, it stays 0.
            if (_firstSpawnTimeSinceLevelLoad >= 0f)
                _elapsedAtStop = Time.timeSinceLevelLoad - _firstSpawnTimeSinceLevelLoad;

            StopSpawnLoop();
        }

        /// <summary>
        /// Секунды с первого спавна на этой игровой сессии. Пока спавн не начался — 0
        /// (применится первый tier таблицы).
        /// При рестарте начинается заново. На GameOver/Ending значение замораживается.
        /// </summary>
        private float GetElapsedSinceFirstSpawn()
        {
            if (_firstSpawnTimeSinceLevelLoad < 0f)
                return 0f;

            // While stopped, now is rebuilt as start plus the frozen span, so the result is
            // exactly _elapsedAtStop.
            float now = _isStopped
                ? _firstSpawnTimeSinceLevelLoad + _elapsedAtStop
                : Time.timeSinceLevelLoad;

            return Mathf.Max(0f, now - _firstSpawnTimeSinceLevelLoad);
        }

        private void MarkFirstSpawnIfNeeded()
        {
            if (_firstSpawnTimeSinceLevelLoad >= 0f)
                return;

            _firstSpawnTimeSinceLevelLoad = Time.timeSinceLevelLoad;
        }

        private IEnumerator WaitScaled(float seconds)
        {
            // WaitForSeconds follows scaled time, so a zero time scale also pauses spawning.
            // Non-positive waits, or a call while stopped, return at once.
            if (seconds <= 0f || _isStopped)
                yield break;

            yield return new WaitForSeconds(seconds);
        }

        private IEnumerator SpawnLoop()
        {
            try
            {
                if (_spawnConfig.StartDelay > 0f)
                    yield return WaitScaled(_spawnConfig.StartDelay);

                while (!_isStopped)
                {
                    float elapsed = GetElapsedSinceFirstSpawn();
                    // The return value is ignored: with an empty tier table the row is the
                    // config's default of one enemy every 8 seconds. Before the first spawn,
                    // elapsed is 0, so the first row applies.
                    _spawnConfig.TryGetSpawnTier(elapsed, out SpawnTierRow tier);

                    int count = tier.SpawnCount;
                    float unitDelay = _spawnConfig.UnitSpawnDelay;

                    for (int i = 0; i < count; i++)
                    {
                        if (_isStopped)
                            yield break;

                        SpawnEnemy(_spawnConfig.EnemyDefinition);

                        // There is no pause after the last unit: a batch of 3 with a 0.2 s delay
                        // spawns at t, t+0.2 and t+0.4, then waits the interval.
                        if (i < count - 1 && unitDelay > 0f)
                            yield return WaitScaled(unitDelay);
                    }

                    if (_isStopped)
                        yield break;

                    // The interval comes from the tier current after the batch, which can be later
                    // than the tier that set the batch size.
                    elapsed = GetElapsedSinceFirstSpawn();
                    _spawnConfig.TryGetSpawnTier(elapsed, out SpawnTierRow nextTier);

                    yield return WaitScaled(nextTier.SpawnInterval);
                }
            }
            finally
            {
                // Clears the handle when the loop ends on a stop, so a later TryStartSpawnLoop can
                // start a fresh one.
                _spawnRoutine = null;
            }
        }

        private void SpawnEnemy(EnemyDefinitionSO definition)
        {
            Vector3 position = _spawnPoint != null ? _spawnPoint.position : transform.position;

            GameObject enemyObject = _pool.Get(definition, position, Quaternion.identity);
            if (enemyObject == null)
                return;

            if (!enemyObject.TryGetComponent(out EnemyUnit enemy))
                return;

            // The clock starts only after a pooled object with an EnemyUnit is obtained, so the
            // first enemy's stats are resolved for 0 elapsed seconds.
            MarkFirstSpawnIfNeeded();
            float elapsed = GetElapsedSinceFirstSpawn();
            CombatantStats stats = definition.ResolveStats(elapsed);

            // Without a configured sound player, the enemy receives a null attack callback instead
            // of a handler.
            System.Action<EnemyUnit> attackSfxAction = _attackSfx != null
                ? HandleEnemyAttackSfx
                : null;
            enemy.Configure(HandleEnemyRelease, HandleEnemyDropLoot, attackSfxAction);
            enemy.Initialize(definition, stats);
        }

        private void HandleEnemyAttackSfx(EnemyUnit enemy)
        {
            _attackSfx?.Play();
        }

        private void HandleEnemyDropLoot(EnemyUnit enemy)
        {
            if (enemy == null || enemy.Definition == null)
                return;

            // Loot is dropped only when a LootSpawner is assigned and the definition carries loot,
            // at the enemy's own loot spawn position.
            if (_lootSpawner != null && enemy.Definition.Loot != null)
                _lootSpawner.Drop(enemy.Definition.Loot, enemy.LootSpawnPosition);
        }

        private void HandleEnemyRelease(EnemyUnit enemy)
        {
            if (enemy == null || enemy.Definition == null || _pool == null)
                return;

            // Returned to the pool under its definition, the same key used by Get.
            _pool.Release(enemy.Definition, enemy.gameObject);
        }
    }
}
