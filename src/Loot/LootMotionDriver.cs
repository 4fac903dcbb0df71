/*
 * Moves coins along arcs each frame, keeping one Motion per coin in a dictionary, so a new
 * registration for a coin replaces the old one. A drop is a fountain arc to a point beside the
 * coin, then a small bounce arc, then CompleteDropMotion. A flight is one arc toward the landing
 * center, then CompleteFlightMotion. ScheduleFlight reserves an idle coin and builds its flight
 * only after a delay. Entries are removed when they finish, fail to start a flight, are cancelled,
 * or lose their coin.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrateRex.Loot
{
    /// <summary>
    /// Ведёт движение всех монет (по одной записи на монету). Стоит рядом с LootMagnet.
    /// </summary>
    public class LootMotionDriver : MonoBehaviour
    {
        /// <summary>
        /// A straight line from Start to End plus a vertical bump that is 0 at both ends and
        /// reaches Height at progress ApexT.
        /// </summary>
        private struct Arc
        {
            public Vector3 Start;
            public Vector3 End;
            public float Height;
            public float ApexT;
            public float Duration;

            public Vector3 Evaluate(float u)
            {
                // k is the normalized distance from the apex on its own side, so the lift 1 - k²
                // is full at ApexT and zero at both ends. With ApexT 0.25 and u 0.125, k is 0.5
                // and the lift is 0.75 of Height. MakeArc keeps ApexT within 0.05..0.95, so
                // neither division is by zero.
                float k = u <= ApexT ? (ApexT - u) / ApexT : (u - ApexT) / (1f - ApexT);
                return Vector3.Lerp(Start, End, u) + Vector3.up * (Height * (1f - k * k));
            }
        }

        private sealed class Motion
        {
            public LootCollectible Coin;
            public bool IsFlight;
            public bool Pending;
            public bool InBounce;
            public float Delay;
            public float Elapsed;
            public Arc Main;
            public Arc Bounce;
        }

        private readonly Dictionary<LootCollectible, Motion> _motions = new Dictionary<LootCollectible, Motion>();
        private readonly List<Motion> _buffer = new List<Motion>();

        /// <summary>
        /// Запускает выброс монеты фонтаном под углом angleDegrees (0 = вверх) с отскоком от пола.
        /// </summary>
        public void RegisterDrop(LootCollectible c, float angleDegrees)
        {
            if (c == null || !c.TryGetDropContext(out LootDropContext context))
                return;

            LootLaunchConfigSO cfg = context.LaunchConfig;
            c.BeginDropMotion();

            Vector3 start = c.transform.position;
            // The angle only scales a horizontal offset: at 0 degrees sin gives 0 and the coin
            // lands where it started, while at 90 degrees the full random distance is used.
            float dx = Random.Range(cfg.MinDistance, cfg.MaxDistance) * Mathf.Sin(angleDegrees * Mathf.Deg2Rad);
            Vector3 landing = start + new Vector3(dx, 0f, 0f);
            float height = (cfg.BaseArcHeight + cfg.ArcHeightPerDistance * Mathf.Abs(dx))
                * Random.Range(cfg.MinArcHeightMultiplier, cfg.MaxArcHeightMultiplier);
            float d = Random.Range(cfg.MinDurationMultiplier, cfg.MaxDurationMultiplier);
            float bounceHeight = cfg.BounceHeight * Random.Range(cfg.MinBounceHeightMultiplier, cfg.MaxBounceHeightMultiplier);
            float drift = Random.Range(0f, cfg.BounceDriftMax) * (Random.value < 0.5f ? -1f : 1f);

            // The bounce uses the same duration multiplier d, starts at the landing point, and
            // drifts left or right by up to BounceDriftMax.
            _motions[c] = new Motion
            {
                Coin = c,
                Delay = Random.Range(0f, cfg.DropStartDelayMax),
                Main = MakeArc(start, landing, height, cfg.ApexHorizontalT, cfg.ApexHorizontalJitter, cfg.FountainDuration * d),
                Bounce = MakeArc(landing, landing + new Vector3(drift, 0f, 0f), bounceHeight, 0.5f, 0f, cfg.BounceDuration * d),
            };
        }

        /// <summary>
        /// Сразу запускает полёт монеты к кучке золота.
        /// </summary>
        public void RegisterFlight(LootCollectible c)
        {
            if (c == null)
                return;

            var motion = new Motion { Coin = c, IsFlight = true };
            _motions[c] = motion;
            BeginFlight(motion);
        }

        /// <summary>
        /// Резервирует лежачую монету и запускает её полёт через delay секунд.
        /// </summary>
        public void ScheduleFlight(LootCollectible c, float delay)
        {
            if (c == null || !c.IsIdle)
                return;

            c.ReserveForCollection();
            _motions[c] = new Motion { Coin = c, IsFlight = true, Pending = true, Delay = delay };
        }

        /// <summary>
        /// Снимает движение монеты (при возврате в пул или выключении).
        /// </summary>
        public void Cancel(LootCollectible c)
        {
            _motions.Remove(c);
            c.OnMotionCancelled();
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            _buffer.Clear();
            // Values are copied into a buffer because Advance removes entries from the dictionary
            // during the loop; the check below skips any motion removed or replaced since the copy
            // was taken.
            _buffer.AddRange(_motions.Values);
            for (int i = 0; i < _buffer.Count; i++)
            {
                Motion motion = _buffer[i];
                if (!_motions.TryGetValue(motion.Coin, out Motion current) || current != motion)
                    continue;

                // A destroyed coin compares equal to null in Unity, so its entry is dropped
                // without moving it.
                if (motion.Coin == null)
                {
                    _motions.Remove(motion.Coin);
                    continue;
                }

                Advance(motion, dt);
            }

            _buffer.Clear();
        }

        private void Advance(Motion motion, float dt)
        {
            if (motion.Delay > 0f)
            {
                motion.Delay -= dt;
                if (motion.Delay > 0f)
                    return;

                // Time left over after the delay carries into this frame: with Delay 0.05 and dt
                // 0.2, Delay becomes -0.15 and only 0.15 s of movement is applied.
                dt = -motion.Delay;
            }

            if (motion.Pending)
            {
                motion.Pending = false;
                if (!BeginFlight(motion))
                    return;
            }

            motion.Elapsed += dt;
            Arc arc = motion.InBounce ? motion.Bounce : motion.Main;
            float u = arc.Duration > 0f ? Mathf.Clamp01(motion.Elapsed / arc.Duration) : 1f;
            motion.Coin.transform.position = arc.Evaluate(u);
            if (u < 1f)
                return;

            if (!motion.IsFlight && !motion.InBounce)
            {
                motion.InBounce = true;
                // The overshoot past the main arc is kept, so the bounce begins partway in on the
                // next frame; this frame the coin sits at the landing point.
                motion.Elapsed -= arc.Duration;
                return;
            }

            _motions.Remove(motion.Coin);
            if (motion.IsFlight)
                motion.Coin.CompleteFlightMotion();
            else
                motion.Coin.CompleteDropMotion();
        }

        private bool BeginFlight(Motion motion)
        {
            LootCollectible c = motion.Coin;
            if (!c.TryBeginFlightMotion(out LootFlightContext context))
            {
                _motions.Remove(c);
                c.OnMotionCancelled();
                return false;
            }

            Vector3 start = c.transform.position;
            LootFlightConfigSO cfg = context.FlightConfig;
            if (cfg == null)
            {
                // Without a flight config, the coin moves in a straight line (height 0) to the
                // landing center over the context's fallback duration.
                motion.Main = MakeArc(start, context.LandingCenter, 0f, 0.5f, 0f, context.FallbackDuration);
                return true;
            }

            Vector3 target = context.LandingCenter + (Vector3)(Random.insideUnitCircle * cfg.LandingScatterRadius);
            float distance = Vector3.Distance(start, target);
            // In speed mode the time is distance × 1.2 / Speed, so 5 units at speed 6 take 1
            // second before the random multiplier is applied.
            float duration = (cfg.UseSpeed ? distance * 1.2f / cfg.Speed : cfg.Duration)
                * Random.Range(cfg.MinDurationMultiplier, cfg.MaxDurationMultiplier);
            float height = (cfg.BaseArcHeight + cfg.ArcHeightPerDistance * distance)
                * Random.Range(cfg.MinArcHeightMultiplier, cfg.MaxArcHeightMultiplier);
            motion.Main = MakeArc(start, target, height, cfg.ApexHorizontalT, cfg.ApexHorizontalJitter, duration);
            return true;
        }

        private static Arc MakeArc(Vector3 start, Vector3 end, float height, float apexT, float jitter, float duration)
        {
            return new Arc
            {
                Start = start,
                End = end,
                Height = height,
                ApexT = Mathf.Clamp(apexT + Random.Range(-jitter, jitter), 0.05f, 0.95f),
                Duration = duration,
            };
        }
    }
}
