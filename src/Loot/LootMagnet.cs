/*
 * Each frame, the mouse position is turned into a world point on the loot plane, and idle loot
 * inside a rectangle around that point is collected. When the idle registry has entries, the
 * registry is scanned with a bounds test. Otherwise, 2D colliders on the loot layers are queried
 * with an overlap box, and each hit is resolved through its pickup handle. Every matching idle
 * collectible goes to the LootMotionDriver on the same GameObject with a random stagger delay.
 * Awake prepares the camera, mouse, driver, filter, buffer and depth that Update relies on.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace BrateRex.Loot
{
    /// <summary>
    /// Подбор лута при наведении: прямоугольник вокруг курсора в мире.
    /// Если в реестре есть лежачие монеты — перебор реестра, иначе пересечение с коллайдерами.
    /// </summary>
    public class LootMagnet : MonoBehaviour
    {
        [Tooltip("Камера для пересчёта позиции мыши в мир. Пусто — берётся Camera.main.")]
        [SerializeField]
        private Camera _camera;

        [Tooltip("Полуразмер зоны подбора по горизонтали (от курсора влево/вправо), мир. ед.")]
        [SerializeField]
        private float _pickupExtentX = 0.07f;

        [Tooltip("Полуразмер зоны подбора по вертикали (от курсора вверх/вниз), мир. ед.")]
        [SerializeField]
        private float _pickupExtentY = 0.07f;

        [Tooltip("Слои лута, по которым ищется монета под курсором.")]
        [SerializeField]
        private LayerMask _lootMask;

        [Tooltip("Точка кучки золота — финиш полёта собранного лута.")]
        [SerializeField]
        private Transform _landingTarget;

        [Tooltip("Z-плоскость лута для пересчёта экран → мир.")]
        [SerializeField]
        private float _lootPlaneWorldZ;

        [Tooltip("Лимит монет, проверяемых за кадр (размер буфера).")]
        [SerializeField]
        private int _maxHitsPerFrame = 128;

        [Tooltip("Макс. случайная задержка перед стартом полёта при массовом подборе, сек.")]
        [SerializeField]
        private float _collectStaggerMax = 0.03f;

        private ContactFilter2D _filter;
        /// <summary>
        /// Sized once in Awake, so a collider beyond this count in the box is ignored for that
        /// frame, and a size of zero makes the collider path find nothing.
        /// </summary>
        private Collider2D[] _hits;
        /// <summary>
        /// Computed only in Awake, so later moves of the camera along z or edits to the plane value
        /// are not picked up.
        /// </summary>
        private float _screenDepth;
        private Mouse _mouse;
        private LootMotionDriver _motionDriver;

        public Camera Camera => _camera;

        private void Awake()
        {
            if (_camera == null)
                _camera = Camera.main;

            _mouse = Mouse.current;
            _motionDriver = GetComponent<LootMotionDriver>();

            _filter = new ContactFilter2D();
            _filter.SetLayerMask(_lootMask);
            // Triggers are included so that trigger colliders on loot still count as hits.
            _filter.useTriggers = true;
            _hits = new Collider2D[_maxHitsPerFrame];

            RecalculateScreenDepth();
        }

        private void Update()
        {
            if (_camera == null || _mouse == null)
                return;

            if (_motionDriver == null)
                return;

            // Exits only when both extents are non-positive; a single zero extent still gives a
            // thin strip.
            if (_pickupExtentX <= 0f && _pickupExtentY <= 0f)
                return;

            Vector3 screenPosition = _mouse.position.ReadValue();
            // The depth puts the world point on the loot plane: camera z -10 and plane z 0 give
            // depth 10.
            screenPosition.z = _screenDepth;
            Vector2 mouseWorld = _camera.ScreenToWorldPoint(screenPosition);

            // Any registry entry switches off the physics query, even when none of those entries
            // is under the cursor.
            if (LootIdleRegistry.Count > 0)
            {
                TryCollectFromRegistry(mouseWorld);
                return;
            }

            // The full size is twice the half-extent (0.07 becomes 0.14), floored so that a zero
            // extent still produces a valid box.
            Vector2 overlapSize = new Vector2(
                Mathf.Max(0.0001f, _pickupExtentX * 2f),
                Mathf.Max(0.0001f, _pickupExtentY * 2f));

            int hitCount = Physics2D.OverlapBox(
                mouseWorld,
                overlapSize,
                0f,
                _filter,
                _hits);

            for (int i = 0; i < hitCount; i++)
            {
                // Colliders without a pickup handle are skipped.
                if (!_hits[i].TryGetComponent(out LootPickupHandle handle))
                    continue;

                LootCollectible collectible = handle.Collectible;
                if (collectible != null && collectible.IsIdle)
                    TryStartFlight(collectible);
            }
        }

        /// <summary>
        /// Перебор реестра лежачих монет — тот же прямоугольник вокруг курсора.
        /// </summary>
        private void TryCollectFromRegistry(Vector2 mouseWorld)
        {
            // The bounds are inclusive: a mouse x of 1.0 with an extent of 0.07 accepts x from
            // 0.93 to 1.07, and a negative extent matches nothing on that axis.
            float minX = mouseWorld.x - _pickupExtentX;
            float maxX = mouseWorld.x + _pickupExtentX;
            float minY = mouseWorld.y - _pickupExtentY;
            float maxY = mouseWorld.y + _pickupExtentY;

            var idle = LootIdleRegistry.Idle;
            for (int i = 0; i < idle.Count; i++)
            {
                LootCollectible collectible = idle[i];
                if (collectible == null || !collectible.IsIdle)
                    continue;

                // Only x and y are compared; z is ignored.
                Vector3 p = collectible.transform.position;
                if (p.x < minX || p.x > maxX || p.y < minY || p.y > maxY)
                    continue;

                TryStartFlight(collectible);
            }
        }

        /// <summary>
        /// Позиция точки приземления собранного лута; false, если точка не задана.
        /// </summary>
        public bool TryGetLandingPosition(out Vector3 position)
        {
            if (_landingTarget == null)
            {
                // With no target, the caller receives the zero vector and false.
                position = default;
                return false;
            }

            position = _landingTarget.position;
            return true;
        }

        /// <summary>
        /// Назначение полёта лежачей монете со случайной задержкой [0, <see cref="_collectStaggerMax"/>].
        /// </summary>
        private void TryStartFlight(LootCollectible collectible)
        {
            if (collectible == null || _motionDriver == null)
                return;

            // With a maximum of 0.03, the delay falls between 0 and 0.03 seconds; a zero or
            // negative maximum starts the flight with no delay.
            float delay = _collectStaggerMax > 0f ? Random.Range(0f, _collectStaggerMax) : 0f;
            _motionDriver.ScheduleFlight(collectible, delay);
        }

        /// <summary>
        /// Дистанция от камеры до плоскости лута для пересчёта экран → мир.
        /// </summary>
        private void RecalculateScreenDepth()
        {
            if (_camera == null)
                return;

            // The absolute value keeps the depth positive whichever side of the plane the camera
            // is on.
            _screenDepth = Mathf.Abs(_camera.transform.position.z - _lootPlaneWorldZ);
        }
    }
}
