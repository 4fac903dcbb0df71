/*
 * Plays the game end to end from scripted steps: each fact builds a Play session (in the game
 * scene unless inGame is false), drives it with text commands such as click, hover, press, mouse
 * and wait, and then checks scene objects fetched by name. Gold comes in through EarnGold and is
 * read back from Counter.Count, so each price is checked as a difference from a gold value
 * captured just before the purchase. Timings are counted in the seconds given to wait and Until
 * steps. Panels count as open or closed by their scale, 1 or 0, read after a 0.3 s wait.
 */
using System.Linq;
using BrateRex.Combat;
using BrateRex.Game;
using BrateRex.Loot;
using BrateRex.Units.Dragon;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using static BrateRex.Tests.Play;

namespace BrateRex.Tests
{
    /// <summary>One test a job of shared/JOBS.md, played through the example's scenes.</summary>
    public class JobTests
    {
        [Fact]
        public void TitleMenuOpensPanelsGrowsButtonsQuitsAndStarts()
        {
            // Opening Settings disables StartButton, so the later check that it is interactable
            // again shows that Back restored it.
            var play = new Play(inGame: false).Do("click SettingsButton");
            Assert.NotNull(Find("SettingsPanel"));
            Assert.False(Get<Button>("StartButton").interactable);

            play.Do("click BackButton", "click AuthorsButton");
            Assert.Null(Find("SettingsPanel"));
            Assert.NotNull(Find("AuthorsPanel"));
            // The hover scale is read after 0.3 s and must have reached 1.1, to two decimals.
            play.Do("click BackButton", "hover StartButton", "wait 0.3");
            Assert.True(Get<Button>("StartButton").interactable);
            Assert.Equal(1.1f, ScaleOf("StartButton"), 2);

            // A button that already carries an EventTrigger entry grows on hover all the same.
            var menu = new GameObject("SoundMenu");
            var sound = new GameObject("SoundButton");
            sound.transform.SetParent(menu.transform);
            sound.AddComponent<Button>();
            sound.AddComponent<EventTrigger>().triggers.Add(new EventTrigger.Entry());
            menu.AddComponent<Title.Title>();
            play.Do("hover SoundButton", "wait 0.3");
            Assert.Equal(1.1f, ScaleOf("SoundButton"), 2);

            // Exit is seen only through Host.QuitRequested; the menu stays loaded, so StartButton
            // can still take the player to SampleScene.
            play.Do("click ExitButton");
            Assert.True(Host.QuitRequested);
            play.Do("click StartButton");
            Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void SpawnerSendsBatchesThatFollowTheTiers()
        {
            // About a second after start the first knight is out, and on tier 0 it has 10 HP.
            var play = new Play().Do("wait 1.1");
            Assert.Equal(10f, Knights().Single().GetComponent<Health>().Max);

            // Tier 1 starts 20 s after the first spawn: two knights a batch, 20 HP each.
            play.Do("wait 21.3");
            // HP 20 marks tier 1 knights, and x > 7 leaves out those that have already walked
            // toward the dragon.
            var fresh = Knights().Where(k => k.GetComponent<Health>().Max == 20f && k.transform.position.x > 7f).ToList();
            Assert.Equal(2, fresh.Count);
        }

        [Fact]
        public void KnightsWalkToTheLineHitTheDragonAndThePawKillsThem()
        {
            var play = new Play().Do("wait 1.1");
            GameObject first = Knights().Single();
            bool killed = false;
            // The handler is attached before any blow, so killed records the first knight's single
            // Died event whenever the paw lands.
            first.GetComponent<Health>().Died += () => killed = true;
            Health dragon = Get<PlayerDragon>("Dragon").Health;
            dragon.TakeDamage(50f);
            play.Do("wait 1");
            // After the 50 damage the 51..52 window leaves room for only a small change during the
            // second of waiting.
            Assert.InRange(dragon.Current, 51f, 52f);
            // The bar must show the same Current / Max fraction that Health sends on its changed
            // channel.
            Assert.Equal(dragon.Current / dragon.Max, Get<Image>("HealthBar").fillAmount, 3);
            // x below 9 shows the knight has started walking toward its attack line.
            Assert.True(first.transform.position.x < 9f);
            play.Do("wait 2");
            Assert.True(killed);

            int hits = 0;
            // Hits are counted only from here on, through the Damaged event that TakeDamage raises
            // after each accepted blow.
            dragon.Damaged += () => hits++;
            play.Do("wait 26");
            Assert.True(hits > 0);
            // The spawner's audio source must have played one clip for each counted hit.
            Assert.Equal(hits, Get<AudioSource>("EnemySpawner").LastPlayed.Count);
            // EnemyAgent.Tick stops each knight at dragonX plus its attack distance with
            // Mathf.Max, so no knight may stand left of this bound.
            Assert.True(Knights().All(k => k.transform.position.x >= 2.79f));
        }

        [Fact]
        public void DeadKnightThrowsCoinsThatArcBounceAndLieReady()
        {
            // Waits up to 5 s for the first coin, then samples the highest coin over 40 frames of
            // 0.0167 s, about 0.67 s, to catch the top of the arc.
            var play = new Play().Until(() => All("Coin(Clone)").Count > 0, 5f);
            float highest = 0f;
            for (int i = 0; i < 40; i++)
            {
                play.Do("wait 0.0167");
                highest = Mathf.Max(highest, All("Coin(Clone)").Max(c => c.transform.position.y));
            }

            // A peak above 1.5 shows the coins rose before landing.
            Assert.True(highest > 1.5f);
            play.Do("wait 1");
            var coins = All("Coin(Clone)");
            // By now two or three coins are out, each idle and resting at height y = 1.
            Assert.InRange(coins.Count, 2, 3);
            Assert.All(coins, c => Assert.True(c.GetComponent<LootCollectible>().IsIdle));
            Assert.All(coins, c => Assert.Equal(1f, c.transform.position.y, 3));
            // Every idle coin must be in LootIdleRegistry, so its count equals the number of coins
            // lying on the ground.
            Assert.Equal(coins.Count, LootIdleRegistry.Count);
        }

        [Fact]
        public void CoinsUnderTheCursorFlyToThePileAndCount()
        {
            // After 4.5 s coins are lying on the ground but none has been collected, so the
            // counter still reads 0.
            var play = new Play().Do("wait 4.5");
            int coins = All("Coin(Clone)").Count;
            Assert.Equal("0", Text("GoldCounter"));

            // Pointing at 3 1 sets the coins moving, so none is left at its resting height of 1
            // after 0.1 s.
            play.Do("mouse 3 1", "wait 0.1");
            Assert.True(All("Coin(Clone)").All(c => c.transform.position.y != 1f));
            play.Do("mouse 0 -4", "wait 1.5");
            // Each coin adds 5: with three coins the count is 15 and the label shows "15".
            Assert.Equal(5 * coins, Counter.Count);
            Assert.Equal((5 * coins).ToString(), Text("GoldCounter"));
            Assert.Equal("pile_small", Get<SpriteRenderer>("GoldPile").sprite.name);
        }

        [Fact]
        public void UpgradeSpendsRaisesLevelAndStatThenShowsMax()
        {
            var play = new Play();
            // The paw track stays locked until the Dragon Statue is unlocked through its panel.
            Assert.False(Get<Button>("PawDamageUpgrade").interactable);
            // Gold is read after the unlock, so the checks below measure only the upgrade prices.
            play.EarnGold(60).Do("press -7 0", "wait 0.3", "click DragonStatueUnlockButton");
            int gold = Counter.Count;
            PlayerDragon dragon = Get<PlayerDragon>("Dragon");

            play.Do("click PawDamageUpgrade");
            // Level 1 costs 10 and sets paw damage to 15, and the price label moves on to the next
            // level's 30.
            Assert.Equal(gold - 10, Counter.Count);
            Assert.Equal("Lv. 1", Text("PawDamageLevel"));
            Assert.Equal("30", Text("PawDamagePrice"));
            Assert.Equal(15f, dragon.Stats.PawAttack.Damage);

            // Only the first of these two clicks buys: 10 + 30 = 40 spent in all and damage 25;
            // level 2 is the last, so the price reads MAX and the extra click changes nothing.
            play.Do("click PawDamageUpgrade", "click PawDamageUpgrade");
            Assert.Equal(gold - 40, Counter.Count);
            Assert.Equal("Lv. 2", Text("PawDamageLevel"));
            Assert.Equal("MAX", Text("PawDamagePrice"));
            Assert.False(Get<Button>("PawDamageUpgrade").interactable);
            Assert.Equal(25f, dragon.Stats.PawAttack.Damage);
        }

        [Fact]
        public void BuildingClicksOpenOnePanelKeepItAndCloseOnEmptySpace()
        {
            // A press at -7 0 opens the Dragon Statue panel, and 0.3 s lets its scale reach 1.
            var play = new Play().Do("press -7 0", "wait 0.3");
            Assert.Equal(1f, ScaleOf("DragonStatuePanel"));

            // A press on another building closes the open panel and opens its own, so only one
            // panel shows at a time.
            play.Do("press -7 3", "wait 0.3");
            Assert.Equal(0f, ScaleOf("DragonStatuePanel"));
            Assert.Equal(1f, ScaleOf("CultistsPanel"));
            // A press at -4 3 leaves the Cultists panel open, while the one at 6 4 closes it.
            play.Do("press -4 3", "wait 0.3");
            Assert.Equal(1f, ScaleOf("CultistsPanel"));
            play.Do("press 6 4", "wait 0.3");
            Assert.Equal(0f, ScaleOf("CultistsPanel"));

            // Hovering a building adds its outline; moving onto the pause button removes it and
            // swaps that button to its hover sprite.
            play.Do("hover Cultists");
            Assert.NotNull(Find("CultistsOutline"));
            play.Do("hover PauseButton");
            Assert.Null(Find("CultistsOutline"));
            Assert.Equal("pause_hover", Get<Image>("PauseButton").sprite.name);

            // With one building switched off, the others still answer the shared click.
            Find("Cultists").SetActive(false);
            play.Do("press -7 0", "wait 0.3");
            Assert.Equal(1f, ScaleOf("DragonStatuePanel"));
            play.Do("press 6 4", "wait 0.3");

            // Once the pause click has landed, the same press leaves the statue panel shut.
            play.Do("click PauseButton", "press -7 0", "wait 0.3");
            Assert.Equal(0f, ScaleOf("DragonStatuePanel"));
        }

        [Fact]
        public void MagicColumnUnlockPaysHidesTheLockAndLightsTheFire()
        {
            // The column is pressed while still locked, so the fire upgrade click must change
            // neither gold nor level.
            var play = new Play().EarnGold(50).Do("press -7 -3", "wait 0.3");
            int gold = Counter.Count;
            play.Do("click FireDamageUpgrade");
            Assert.Equal(gold, Counter.Count);
            Assert.Equal("Lv. 0", Text("FireDamageLevel"));
            play.Do("click MagicColumnUnlockButton");
            // The unlock costs 40 and removes the lock overlay, and then the first fire level
            // costs 10.
            Assert.Equal(gold - 40, Counter.Count);
            Assert.Null(Find("MagicColumnLockOverlay"));
            play.Do("click FireDamageUpgrade");
            Assert.Equal(gold - 50, Counter.Count);
            Assert.Equal("Lv. 1", Text("FireDamageLevel"));

            // Picks a knight still right of x 8.5 and expects fire to have hurt it within 1.1 s.
            play.Until(() => Knights().Any(k => k.transform.position.x > 8.5f), 4f);
            Health walker = Knights().First(k => k.transform.position.x > 8.5f).GetComponent<Health>();
            play.Do("wait 1.1");
            Assert.True(walker.Current < walker.Max);
        }

        [Fact]
        public void PurchasePaysRecoloursAndUnlocksItsButton()
        {
            var play = new Play();
            Assert.False(Get<Button>("FeatureButton").interactable);
            play.EarnGold(30);
            // Gold is read after EarnGold, so the drop of 30 isolates the purchase price.
            int gold = Counter.Count;

            play.Do("click PurchaseButton");
            Assert.Equal(gold - 30, Counter.Count);
            Assert.Equal(Color.green, Get<Image>("PurchaseTarget").color);
            Assert.Equal(Color.gray, Get<Image>("PurchaseButton").color);
            Assert.False(Get<Button>("PurchaseButton").interactable);
            Assert.True(Get<Button>("FeatureButton").interactable);
        }

        [Fact]
        public void DestroyAllStopsTheGamePlaysTheSlidesAndReturnsToTheMenu()
        {
            // 190 gold is exactly the 40 unlock plus the 150 that DestroyAll costs.
            var play = new Play().EarnGold(190).Do("press -7 -3", "wait 0.3", "click MagicColumnUnlockButton");
            int gold = Counter.Count;
            play.Do("click DestroyAllButton", "wait 0.25");
            Assert.Equal(gold - 150, Counter.Count);
            Assert.True(Get<GameController>("GameController").IsEnding);
            Assert.Equal("slide_1", Get<Image>("Slide").sprite.name);
            // After 0.25 s the fade must be strictly between transparent and opaque, so the slide
            // fades in instead of appearing at once.
            Assert.InRange(Get<CanvasGroup>("Fade").alpha, 0.01f, 0.99f);
            int knights = Knights().Count;

            // The knight count stays the same through 6 s of slides, which shows the game has
            // stopped, and by then the show has reached slide_3.
            play.Do("wait 6");
            Assert.Equal(knights, Knights().Count);
            Assert.Equal("slide_3", Get<Image>("Slide").sprite.name);
            play.Do("click BackButton");
            Assert.Equal("StartMenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void DragonDeathFreezesTimeAndShowsTheDeathImage()
        {
            var play = new Play();
            Assert.Null(Find("DeathImage"));
            // Lets the knights wear the dragon down, waiting up to 90 s for game over.
            play.Until(() => Get<GameController>("GameController").IsGameOver, 90f);
            Assert.Equal(0f, Time.timeScale);
            Assert.NotNull(Find("DeathImage"));
        }

        [Fact]
        public void PauseMenuFreezesRestartsAndLeavesForTheMenu()
        {
            var play = new Play().Do("wait 2", "click PauseButton");
            Assert.Equal(0f, Time.timeScale);
            Assert.NotNull(Find("PauseMenuRoot"));

            play.Do("click OpenExitConfirmButton", "wait 0.3");
            Assert.Equal(1f, ScaleOf("ExitConfirmPanel"));
            play.Do("click CancelButton", "wait 0.3");
            Assert.Equal(0f, ScaleOf("ExitConfirmPanel"));

            GameController before = Get<GameController>("GameController");
            play.Do("click RestartButton");
            // before == null goes through the overloaded Object operator, which counts a destroyed
            // object as null; Assert.Null would test the plain reference, which is still set.
            Assert.True(before == null);
            // Restart puts timeScale back to 1 and leaves the new scene with no pause menu open.
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(Find("PauseMenuRoot"));

            play.Do("click PauseButton", "click OpenExitConfirmButton", "wait 0.3", "click ConfirmButton");
            Assert.Equal("StartMenu", SceneManager.GetActiveScene().name);
            // The second way out, MenuExitButton, must also reach StartMenu and leave time running
            // at scale 1.
            play.Do("click StartButton", "click PauseButton", "click MenuExitButton");
            Assert.Equal("StartMenu", SceneManager.GetActiveScene().name);
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
