/*
 * Pooled loot coin run by a small state machine: Idle after spawn, Dropping while the launch is
 * animated, Idle again on landing, optionally CollectScheduled when reserved, then Flying toward
 * the magnet's landing point. Bind must supply the spawner, prefab, magnet, launch config and
 * motion driver first. Until then StartDrop and StartFlight return without doing anything. Once
 * bound, both hand the coin to the motion driver. The internal methods perform the state
 * transitions. Only landed Idle coins are listed in LootIdleRegistry with an enabled collider.
 * Finishing a flight raises the coin's value on the event channel and returns the object to the
 * spawner.
 */
using UnityEngine;
using DG.Tweening;
using BrateRex.Core.Events;
using BrateRex.Core.Pooling;

namespace BrateRex.Loot
{
    /// <summary>
    /// Монета-лут из пула. После дропа лежит на месте, подбирается магнитом
    /// и летит к кучке золота. При подборе поднимает событие со стоимостью.
    /// </summary>
    public class LootCollectible : MonoBehaviour, IPoolable
    {
        /// <summary>
        /// Idle is the only state StartFlight accepts, while TryBeginFlightMotion accepts both Idle
        /// and CollectScheduled.
        /// </summary>
        private enum State
        {
            Dropping,
            Idle,
            CollectScheduled,
            Flying,
        }

        [Tooltip("Запасная длительность полёта, если конфиг не назначен, сек.")]
        [SerializeField] private float _fallbackDuration = 0.45f;

        [Tooltip("Канал события — сигнал что лут подобран. Передаёт стоимость.")]
        [SerializeField] private IntEventChannelSO _collectedChannel;

        [Tooltip("Мин. sorting order при рождении монеты.")]
        [Min(0)]
        [SerializeField] private int _sortOrderMin = 5;

        [Tooltip("Макс. sorting order при рождении монеты.")]
        [Min(0)]
        [SerializeField] private int _sortOrderMax = 15;

        [Tooltip("Параметры улёта к кучке золота.")]
        [SerializeField] private LootFlightConfigSO _flightConfig;

        [Tooltip("Сколько стоит этот лут.")]
        [SerializeField] private int _value = 1;

        /// <summary>
        /// Twenty drop sorting layers; the name, weight, id and cumulative arrays are all indexed
        /// 0..19 against this count.
        /// </summary>
        private const int DropLayerCount = 20;
        private const float Drop18WeightMultiplier = 0.5f;
        private const float Drop19WeightMultiplier = 0.25f;
        private const float Drop20WeightMultiplier = 0.2f;
        /// <summary>
        /// Static caches shared by every coin: layer ids are resolved once and weights summed once,
        /// then reused by all instances.
        /// </summary>
        private static readonly int[] DropSortingLayerIds = new int[DropLayerCount];

        private static readonly string[] DropLayerNames =
        {
            "Drop 1", "Drop 2", "Drop 3", "Drop 4", "Drop 5",
            "Drop 6", "Drop 7", "Drop 8", "Drop 9", "Drop 10",
            "Drop 11", "Drop 12", "Drop 13", "Drop 14", "Drop 15",
            "Drop 16", "Drop 17", "Drop 18", "Drop 19", "Drop 20"
        };

        /// <summary>
        /// Relative pick weights: layers 1 to 17 weigh 1, and layers 18, 19 and 20 weigh 0.5, 0.25
        /// and 0.2. The total is 17.95, so Drop 20 is picked about 0.2/17.95 ≈ 1.1% of the time,
        /// against about 5.6% for each of the first seventeen.
        /// </summary>
        private static readonly float[] DropLayerWeights =
        {
            1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f,
            1f, 1f, 1f, 1f, 1f, 1f, 1f,
            Drop18WeightMultiplier, Drop19WeightMultiplier, Drop20WeightMultiplier
        };

        private static readonly float[] DropLayerCumulativeWeights = new float[DropLayerCount];
        private static float _dropLayerTotalWeight;
        private static bool _dropLayerIdsResolved;
        private static bool _dropLayerWeightsResolved;

        /// <summary>
        /// Starts Idle; OnSpawn also forces Idle for a reused instance.
        /// </summary>
        private State _state = State.Idle;
        private LootSpawner _spawner;
        private GameObject _prefab;
        private LootMagnet _magnet;
        private LootLaunchConfigSO _launchConfig;
        private LootMotionDriver _motionDriver;
        private Collider2D _collider;
        private SpriteRenderer _spriteRenderer;

        /// <summary>
        /// Scale captured in Awake and restored on every enable, so a reused instance starts at its
        /// prefab scale.
        /// </summary>
        private Vector3 _localScale;

        public bool IsIdle => _state == State.Idle;

        /// <summary>
        /// Layer and order are chosen here, and Awake runs once per object, so an instance keeps
        /// the same random layer across all its pooled reuses. Without a SpriteRenderer the layer
        /// lookup is skipped entirely.
        /// </summary>
        private void Awake()
        {
            _collider = GetComponent<Collider2D>();
            _spriteRenderer = GetComponent<SpriteRenderer>();
            _localScale = transform.localScale;
            if (_spriteRenderer == null)
                return;
            ResolveDropLayerIds();

            int dropLayerIndex = PickDropLayerIndex();
            _spriteRenderer.sortingLayerID = DropSortingLayerIds[dropLayerIndex];
            // Random.Range with ints excludes the upper bound, hence the +1: the defaults give an
            // order from 5 to 15 inclusive.
            _spriteRenderer.sortingOrder = Random.Range(_sortOrderMin, _sortOrderMax + 1);
        }

        private void OnEnable()
        {
            transform.rotation = Quaternion.identity;

            // A freshly enabled coin cannot be picked up; the collider comes back only when a drop
            // completes or a reservation is cancelled.
            if (_collider != null)
                _collider.enabled = false;

            transform.localScale = _localScale;
        }

        private void OnDisable()
        {
            // OnDisable and OnDespawn repeat the same unregister; Unregister ignores coins not in
            // the list, so running it twice changes nothing.
            LootIdleRegistry.Unregister(this);
            _motionDriver?.Cancel(this);
        }

        public void OnSpawn()
        {
            _state = State.Idle;
            // A coin is registered only after its drop lands, so spawning just clears any stale
            // entry.
            LootIdleRegistry.Unregister(this);
        }

        public void OnDespawn()
        {
            LootIdleRegistry.Unregister(this);
            _motionDriver?.Cancel(this);
        }

        /// <summary>
        /// Must run before StartDrop and StartFlight; each of those returns silently while its
        /// required references are unset.
        /// </summary>
        public void Bind(
            LootSpawner spawner,
            GameObject prefab,
            LootMagnet magnet,
            LootLaunchConfigSO launchConfig,
            LootMotionDriver motionDriver)
        {
            _spawner = spawner;
            _prefab = prefab;
            _magnet = magnet;
            _launchConfig = launchConfig;
            _motionDriver = motionDriver;
        }

        public void StartDrop(float angleDegrees)
        {
            if (_launchConfig == null || _spawner == null || _motionDriver == null)
                return;

            _motionDriver.RegisterDrop(this, angleDegrees);
        }

        public void StartFlight()
        {
            // A Dropping, reserved or already Flying coin is ignored here.
            if (_state != State.Idle || _magnet == null || _spawner == null || _prefab == null || _motionDriver == null)
                return;

            _motionDriver.RegisterFlight(this);
        }

        internal bool TryGetDropContext(out LootDropContext context)
        {
            if (_launchConfig == null || _spawner == null)
            {
                context = default;
                return false;
            }

            context = new LootDropContext(_spawner, _launchConfig);
            return true;
        }

        /// <summary>
        /// Start of the drop animation: the coin leaves the registry and its collider is disabled,
        /// so a coin in the air cannot be collected.
        /// </summary>
        internal void BeginDropMotion()
        {
            LootIdleRegistry.Unregister(this);
            _state = State.Dropping;
            if (_collider != null)
                _collider.enabled = false;

            transform.rotation = Quaternion.identity;
        }

        /// <summary>
        /// Landing: the coin becomes Idle, collidable and visible to registry scans.
        /// </summary>
        internal void CompleteDropMotion()
        {
            _state = State.Idle;
            if (_collider != null)
                _collider.enabled = true;

            LootIdleRegistry.Register(this);
        }

        /// <summary>
        /// Reservation removes the coin from the registry so it is not picked twice, but leaves the
        /// collider on. Only Idle coins can be reserved.
        /// </summary>
        internal void ReserveForCollection()
        {
            if (_state != State.Idle)
                return;

            LootIdleRegistry.Unregister(this);
            _state = State.CollectScheduled;
        }

        internal bool TryBeginFlightMotion(out LootFlightContext context)
        {
            // The landing position is checked before the state, so a magnet without a landing
            // point refuses the flight and leaves the state unchanged.
            if (_magnet == null || !_magnet.TryGetLandingPosition(out Vector3 landingWorldPosition))
            {
                context = default;
                return false;
            }

            if (_state != State.Idle && _state != State.CollectScheduled)
            {
                context = default;
                return false;
            }

            LootIdleRegistry.Unregister(this);
            _state = State.Flying;
            if (_collider != null)
                _collider.enabled = false;

            // _flightConfig may be null; the fallback duration travels with it in the context.
            context = new LootFlightContext(_flightConfig, landingWorldPosition, _fallbackDuration);
            return true;
        }

        /// <summary>
        /// A cancelled reservation fully restores an Idle, collidable, registered coin. A cancelled
        /// drop only resets the state to Idle, without enabling the collider or registering.
        /// Cancelling an Idle or Flying coin changes nothing.
        /// </summary>
        internal void OnMotionCancelled()
        {
            if (_state == State.CollectScheduled)
            {
                _state = State.Idle;
                if (_collider != null)
                    _collider.enabled = true;

                LootIdleRegistry.Register(this);
            }
            else if (_state == State.Dropping)
            {
                _state = State.Idle;
            }
        }

        internal void CompleteFlightMotion()
        {
            if (_collectedChannel != null)
                _collectedChannel.Raise(_value);

            _spawner.Release(_prefab, gameObject);
        }

        /// <summary>
        /// Кэш id сортировочных слоёв Drop 1..20 (вызывается из Awake у каждого лута).
        /// Если слой с именем из <see cref="DropLayerNames"/> не найден — id = 0.
        /// </summary>
        private static void ResolveDropLayerIds()
        {
            if (_dropLayerIdsResolved)
                return;

            for (int i = 0; i < DropLayerCount; i++)
            {
                int id = SortingLayer.NameToID(DropLayerNames[i]);
                // The IDToName round trip confirms that a layer with exactly this name exists;
                // otherwise id 0 is stored.
                if (SortingLayer.IDToName(id) != DropLayerNames[i])
                    id = 0;

                DropSortingLayerIds[i] = id;
            }

            _dropLayerIdsResolved = true;
        }

        private static int PickDropLayerIndex()
        {
            EnsureDropLayerWeights();
            // The roll lies in [0, total], and the first cumulative bound above it picks the
            // layer. With total 17.95, a roll of 17.6 fails bounds 1 through 17 and 17.5, then
            // passes 17.75, giving index 18 (Drop 19).
            float roll = Random.value * _dropLayerTotalWeight;
            for (int i = 0; i < DropLayerCount; i++)
            {
                if (roll < DropLayerCumulativeWeights[i])
                    return i;
            }

            // Random.value can return exactly 1, which makes the roll equal the total so it passes
            // no bound; that case falls through to the last layer.
            return DropLayerCount - 1;
        }

        private static void EnsureDropLayerWeights()
        {
            if (_dropLayerWeightsResolved)
                return;

            float total = 0f;
            for (int i = 0; i < DropLayerCount; i++)
            {
                total += DropLayerWeights[i];
                // Running sums with the default weights: 1, 2, … 17, then 17.5, 17.75, 17.95.
                DropLayerCumulativeWeights[i] = total;
            }

            _dropLayerTotalWeight = total;
            _dropLayerWeightsResolved = true;
        }
    }
}
