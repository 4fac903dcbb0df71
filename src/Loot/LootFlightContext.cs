/*
 * Immutable bundle handed along when loot flies to a destination: the flight config asset, the
 * world point to land at, and a duration to use as a fallback.
 */
using UnityEngine;

namespace BrateRex.Loot
{
    /// <summary>
    /// Конфиг полёта, точка назначения и запасная длительность полёта.
    /// </summary>
    internal readonly struct LootFlightContext
    {
        public LootFlightConfigSO FlightConfig { get; }

        public Vector3 LandingCenter { get; }

        public float FallbackDuration { get; }

        public LootFlightContext(LootFlightConfigSO flightConfig, Vector3 landingCenter, float fallbackDuration)
        {
            FlightConfig = flightConfig;
            LandingCenter = landingCenter;
            FallbackDuration = fallbackDuration;
        }
    }
}
