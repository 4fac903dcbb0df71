/*
 * Checks the example game's rules, partly on objects built by hand after a Host.Reset and partly
 * through Play sessions that drive the scenes with command lines and frames. The Play helpers find
 * objects by name in the running scenes, so each test asserts on the state its own session or
 * reset leaves. Tests run one at a time, as the assembly attribute in Play sets.
 */
using System;
using System.IO;
using System.Linq;
using BrateRex.Core.Events;
using BrateRex.Core.Pooling;
using BrateRex.Example;
using BrateRex.Game;
using BrateRex.Loot;
using BrateRex.Spawning;
using BrateRex.Stats;
using BrateRex.UI;
using BrateRex.Units.Dragon;
using TMPro;
using UnityEngine;
using UnityStandIn;
using Xunit;
using static BrateRex.Tests.Play;

namespace BrateRex.Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void TiersFollowTwentySecondStepsAndHoldTheLast()
        {
            var spawn = ScriptableObject.CreateInstance<SpawnConfigSO>();
            // With no rows the look-up fails, yet it still hands back a row with one spawn.
            Assert.False(spawn.TryGetSpawnTier(5f, out SpawnTierRow fallback));
            Assert.Equal(1, fallback.SpawnCount);

            spawn.SpawnTiers.Rows = new[] { new SpawnTierRow { SpawnCount = 1 }, new SpawnTierRow { SpawnCount = 2 }, new SpawnTierRow { SpawnCount = 3 } };
            // A failed look-up maps to -1, so a missing tier fails the asserts instead of passing
            // with a default row.
            int Count(float elapsed) => spawn.TryGetSpawnTier(elapsed, out SpawnTierRow row) ? row.SpawnCount : -1;
            // Tiers step every 20 seconds: 19.9 is still row 0 and 20 is row 1. At 500 seconds the
            // index would be 25, so it holds at the last row, with 3 spawns.
            Assert.Equal(1, Count(19.9f));
            Assert.Equal(2, Count(20f));
            Assert.Equal(3, Count(500f));

            var knight = ScriptableObject.CreateInstance<EnemyDefinitionSO>();
            // Without stat tiers, the definition resolves a max health of 1.
            Assert.Equal(1f, knight.ResolveStats(30f).MaxHealth);
            knight.StatTiers.Rows = new[] { new StatTierRow { MaxHealth = 10f }, new StatTierRow { MaxHealth = 20f, Damage = 4f } };
            // At 90 seconds the index runs past both rows, so the last row applies, while attack
            // range still comes from the base Stats.
            CombatantStats late = knight.ResolveStats(90f);
            Assert.Equal(20f, late.MaxHealth);
            Assert.Equal(4f, late.Damage);
            Assert.Equal(knight.Stats.AttackRange, late.AttackRange);
        }

        [Fact]
        public void CounterViewShortensLargeNumbers()
        {
            Host.Reset();
            var go = new GameObject("Counter");
            // The object stays inactive until Scenes.Set wires the channel in, so the view has its
            // channel once it turns active.
            go.SetActive(false);
            var label = go.AddComponent<TextMeshProUGUI>();
            var channel = ScriptableObject.CreateInstance<IntEventChannelSO>();
            Scenes.Set(go.AddComponent<CounterView>(), "_counterChannel", channel);
            go.SetActive(true);

            // Values round down to one decimal and drop a trailing zero, so 1099 gives 1K, not
            // 1.1K, and 2350000 gives 2.3M.
            foreach (var (value, text) in new[] { (999, "999"), (1000, "1K"), (1500, "1.5K"), (1099, "1K"), (1000000, "1M"), (2350000, "2.3M") })
            {
                channel.Raise(value);
                Assert.Equal(text, label.text);
            }
        }

        [Fact]
        public void SpendingMoreThanTheGoldSpendsNothing()
        {
            new Play().EarnGold(5);
            int gold = Counter.Count;
            // Spending one more than the balance returns false and leaves the count as it was.
            Assert.False(Counter.Spend(gold + 1));
            Assert.Equal(gold, Counter.Count);
            Assert.True(Counter.Spend(gold));
            Assert.Equal("0", Text("GoldCounter"));
        }

        [Theory]
        [InlineData(DragonUpgradeTrack.MaxHealth)]
        [InlineData(DragonUpgradeTrack.HpRegen)]
        [InlineData(DragonUpgradeTrack.PawCooldown)]
        [InlineData(DragonUpgradeTrack.FireDamage)]
        [InlineData(DragonUpgradeTrack.FireCooldown)]
        public void EachTrackRaisesItsOwnStat(DragonUpgradeTrack track)
        {
            new Play();
            PlayerDragon dragon = Get<PlayerDragon>("Dragon");
            // Taking 10 damage first lets the health assert tell the tracks apart. A max-health
            // raise to 150 leaves current health at 140, and every other track leaves it at 90.
            dragon.Health.TakeDamage(10f);
            dragon.ApplyStatUpgrade(track, 150f);
            DragonCombatStats s = dragon.Stats;
            // The array follows the enum's order, so indexing by the track reads the stat that
            // track should set.
            float[] stats = { s.MaxHealth, s.HpRegenPerTick, s.PawAttack.Damage, s.PawAttack.AttackCooldown, s.FireAttack.Damage, s.FireAttack.AttackCooldown };
            Assert.Equal(150f, stats[(int)track]);
            Assert.Equal(track == DragonUpgradeTrack.MaxHealth ? 140f : 90f, dragon.Health.Current);
        }

        [Fact]
        public void FreeBuildingUnlocksWithoutGold()
        {
            // The session has earned no gold, yet the unlock still removes the lock overlay and
            // the count stays 0.
            new Play().Do("press -7 3", "wait 0.3", "click CultistsUnlockButton");
            Assert.Null(Find("CultistsLockOverlay"));
            Assert.Equal(0, Counter.Count);
        }

        [Fact]
        public void EndingBlocksBuildingClicksAndGameOver()
        {
            var play = new Play().Do("wait 1");
            Get<EndingSlideshowController>("EndingSlideshow").Play();
            play.Do("press -7 0", "wait 0.3");
            // During the ending, pressing at the statue leaves its panel at scale 0.
            Assert.Equal(0f, ScaleOf("DragonStatuePanel"));

            // Lethal damage during the ending must not lead to game over: time scale stays 1 and
            // no death image appears.
            Get<PlayerDragon>("Dragon").Health.TakeDamage(1000f);
            play.Do("wait 0.1");
            var controller = Get<GameController>("GameController");
            Assert.True(controller.IsEnding);
            Assert.False(controller.IsGameOver);
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(Find("DeathImage"));
        }

        [Fact]
        public void MistypedCommandNamesWhatItTakesAndTheSessionGoesOn()
        {
            var output = new StringWriter();
            var session = new Session(output);
            session.Start();
            // Each malformed line still returns true and writes a usage line, and the final valid
            // click shows the session went on.
            foreach (string line in new[] { "mouse 1", "wait x", "click", "click StartButton" })
                Assert.True(session.Run(line));
            // SkipLast drops the empty string left after the last newline.
            Assert.Equal(new[] { "loaded StartMenu", "mouse takes two numbers: mouse X Y", "wait takes a number of seconds: wait S",
                "click takes an object's name: click NAME", "clicked StartButton" }, output.ToString().Split(Environment.NewLine).SkipLast(1));
        }

        [Fact]
        public void PoolReusesAReleasedInstanceAndIgnoresASecondRelease()
        {
            Host.Reset();
            GameObject prefab = Host.MakePrefab(new GameObject("Thing"));
            var pool = new MultiPool(new GameObject("Pool").transform, 0);
            pool.Register(prefab);

            GameObject first = pool.Get(prefab, new Vector3(1f, 2f, 0f), Quaternion.identity);
            pool.Release(prefab, first);
            // This second release must be ignored, or the final NotSame would fail on a doubly
            // pooled instance.
            pool.Release(prefab, first);
            Assert.False(first.activeSelf);

            GameObject again = pool.Get(prefab, new Vector3(3f, 0f, 0f), Quaternion.identity);
            Assert.Same(first, again);
            Assert.True(again.activeSelf);
            // The reused instance is moved to the position given to Get.
            Assert.Equal(3f, again.transform.position.x);
            // With the only released instance taken, the next Get yields a different object.
            Assert.NotSame(first, pool.Get(prefab, Vector3.zero, Quaternion.identity));
        }

        [Fact]
        public void CoinCancelledBeforeItsFlightLiesIdleAgain()
        {
            new Play().Do("wait 4.5");
            LootCollectible coin = All("Coin(Clone)").First().GetComponent<LootCollectible>();
            var driver = Get<LootMotionDriver>("LootMagnet");

            // Scheduling a flight takes the coin out of idle, and cancelling it puts the coin back
            // in the idle registry.
            driver.ScheduleFlight(coin, 1f);
            Assert.False(coin.IsIdle);
            driver.Cancel(coin);
            Assert.True(coin.IsIdle);
            Assert.Contains(coin, LootIdleRegistry.Idle);
        }
    }
}
