// Builds the game's two scenes from code, as Unity would load them: objects, components, serialized fields, config assets.
using System;
using System.Reflection;
using BrateRex.Audio;
using BrateRex.Combat;
using BrateRex.Core.Events;
using BrateRex.Core.Loading;
using BrateRex.Game;
using BrateRex.Loot;
using BrateRex.Shop;
using BrateRex.Spawning;
using BrateRex.Stats;
using BrateRex.Title;
using BrateRex.UI;
using BrateRex.Units.Dragon;
using BrateRex.Units.Enemy;
using BrateRex.Upgrades;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityStandIn;

namespace BrateRex.Example
{
    /// <summary>
    /// Every object is made through Obj, its components through Add and its fields through Set, so
    /// each reference a component needs is assigned as soon as AddComponent returns. The steps run
    /// in order because later objects are wired to the components and channels that earlier steps
    /// return.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Registered at build index 0 and loaded by name in Session.Start.
        /// </summary>
        public const string StartMenu = "StartMenu";
        public const string Game = "SampleScene";
        /// <summary>
        /// Coins are put on this layer, and the magnet's mask is built as 1 &lt;&lt; 8 = 256, so
        /// both uses must read this one constant.
        /// </summary>
        public const int LootLayer = 8;
        /// <summary>
        /// Handed to EndingSlideshowController as _destroyAllGoldCost.
        /// </summary>
        public const int DestroyAllCost = 150;

        /// <summary>
        /// NonPublic is needed because the serialized fields are private; without Static, static
        /// fields are not found.
        /// </summary>
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Registers both scenes with the engine under their build indices.</summary>
        public static void Register()
        {
            // The builder methods are passed here and not called; Register must run before a scene
            // is loaded by its name.
            Host.RegisterScene(StartMenu, 0, BuildStartMenu);
            Host.RegisterScene(Game, 1, BuildGame);
        }

        /// <summary>
        /// Common comes first, so the scene has a camera and an EventSystem; Session.Click reads
        /// EventSystem.current.
        /// </summary>
        private static void BuildStartMenu()
        {
            Common();
            Add<SceneLoadController>(Obj("SceneLoadController"));

            GameObject title = Obj("Title");
            GameObject settings = Panel("SettingsPanel", title.transform);
            GameObject authors = Panel("AuthorsPanel", title.transform);
            // The field names, including the _autors spellings, must match the component's own
            // fields exactly, or Set throws MissingFieldException while the scene is built.
            Add<Title.Title>(title,
                ("_startButton", MakeButton("StartButton", title.transform)),
                ("_settingsButton", MakeButton("SettingsButton", title.transform)),
                ("_autorsButton", MakeButton("AuthorsButton", title.transform)),
                ("_exitButton", MakeButton("ExitButton", title.transform)),
                ("_settingsPanel", settings),
                ("_autorsPanel", authors));
        }

        /// <summary>
        /// The panel is deactivated once its BackButton child exists, so Session's Find and All
        /// skip both until something activates the panel; no handler is attached to BackButton
        /// here.
        /// </summary>
        private static GameObject Panel(string name, Transform parent)
        {
            GameObject panel = Obj(name, parent);
            panel.AddComponent<Image>();
            MakeButton("BackButton", panel.transform);
            panel.SetActive(false);
            return panel;
        }

        /// <summary>
        /// Each channel is created once, and that same instance goes to every component that uses
        /// it, which links them; gold, for example, reaches the counter, the pile, the HUD label,
        /// the purchase, upgrade, unlock and Destroy All buttons.
        /// </summary>
        private static void BuildGame()
        {
            Common();
            var gold = ScriptableObject.CreateInstance<IntEventChannelSO>();
            var collected = ScriptableObject.CreateInstance<IntEventChannelSO>();
            var dragonHealth = ScriptableObject.CreateInstance<FloatEventChannelSO>();
            var pauseToggle = ScriptableObject.CreateInstance<VoidEventChannelSO>();
            // One DragonStatsSO is shared by PlayerDragon, the building unlocks and the upgrade
            // buttons.
            DragonStatsSO stats = DragonStats();

            // Dragon and the game's start.
            GameObject dragon = Obj("Dragon");
            Sprite(dragon, "dragon");
            var dragonHp = Add<Health>(dragon);
            GameObject visual = Obj("Visual", dragon.transform);
            // The Animator sits on the child Visual together with DragonAnimator, not on the
            // dragon's root.
            Add<DragonAnimator>(visual, ("_animator", visual.AddComponent<Animator>()));
            var player = Add<PlayerDragon>(dragon,
                ("_health", dragonHp),
                ("_hitFlashAnimator", Add<HitFlashAnimator>(dragon)),
                ("_stats", stats),
                ("_healthChangedChannel", dragonHealth),
                ("_targetForArchers", Obj("TargetForArchers", dragon.transform, 0f, 1f).transform));
            // The ending and the death screen get this controller later, so it must be built
            // before them.
            var controller = Add<GameController>(Obj("GameController"), ("_dragon", player));
            // CombatManager takes no fields and registers itself with ServiceLocator in Awake.
            Add<CombatManager>(Obj("CombatManager"));

            // Gold: counter, magnet with the pile, coins.
            var counter = Add<CoinCounter>(Obj("CoinCounter"), ("_collectedChannel", collected), ("_goldChannel", gold));
            // The pile at (-3, -3) is the magnet's landing target.
            GameObject pile = Obj("GoldPile", null, -3f, -3f);
            // Tier thresholds of 1, 50 and 200 are paired with three sprites; PileTiers builds the
            // array by reflection.
            Add<GoldPileView>(pile, ("_goldChannel", gold), ("_spriteRenderer", pile.AddComponent<SpriteRenderer>()),
                ("_tiers", PileTiers((1, "pile_small"), (50, "pile_medium"), (200, "pile_large"))));
            GameObject magnetObject = Obj("LootMagnet");
            magnetObject.AddComponent<LootMotionDriver>();
            // The pickup extents are 2 by 0.6. The mask has only bit 8 set, so the magnet sees
            // only objects on LootLayer.
            var magnet = Add<LootMagnet>(magnetObject, ("_pickupExtentX", 2f), ("_pickupExtentY", 0.6f),
                ("_lootMask", (LayerMask)(1 << LootLayer)), ("_landingTarget", pile.transform));
            var lootSpawner = Add<LootSpawner>(Obj("LootSpawner"), ("_magnet", magnet),
                ("_launchConfig", ScriptableObject.CreateInstance<LootLaunchConfigSO>()));

            // The coin is built whole, with its layer, sprite, 0.3 by 0.3 collider and components,
            // before Host.MakePrefab is called on it.
            GameObject coin = Obj("Coin");
            coin.layer = LootLayer;
            Sprite(coin, "coin");
            coin.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
            // Each coin is worth 5 and reports through the collected channel, which CoinCounter
            // also receives.
            var collectible = Add<LootCollectible>(coin, ("_collectedChannel", collected), ("_value", 5),
                ("_flightConfig", ScriptableObject.CreateInstance<LootFlightConfigSO>()));
            Add<LootPickupHandle>(coin, ("_collectible", collectible));
            var lootTable = ScriptableObject.CreateInstance<LootTableSO>();
            // Set also finds the backing fields of properties, so these names can be properties of
            // LootTableSO.
            Set(lootTable, "CoinPrefab", Host.MakePrefab(coin));
            Set(lootTable, "MinCount", 2);
            Set(lootTable, "MaxCount", 3);

            // Knights.
            GameObject knight = Obj("Knight");
            Sprite(knight, "knight");
            var knightHp = Add<Health>(knight);
            Add<HitFlashAnimator>(knight);
            Add<EnemyUnit>(knight, ("_health", knightHp), ("_lootSpawnPoint", Obj("LootSpawnPoint", knight.transform, 0f, 1f).transform));
            // Id, Prefab, Loot and MoveSpeed go through Set, while Stats and StatTiers are changed
            // in place, so those members already exist on a new instance.
            var knightDefinition = ScriptableObject.CreateInstance<EnemyDefinitionSO>();
            Set(knightDefinition, "Id", "knight");
            Set(knightDefinition, "Prefab", Host.MakePrefab(knight));
            Set(knightDefinition, "Loot", lootTable);
            Set(knightDefinition, "MoveSpeed", 3f);
            knightDefinition.Stats.AttackCooldown = 1f;
            knightDefinition.Stats.AttackRange = 3f;
            // There are three tiers: health goes 10, 20, 40 and damage 5, 8, 12.
            knightDefinition.StatTiers.Rows = new[]
            {
                new StatTierRow { MaxHealth = 10f, Damage = 5f },
                new StatTierRow { MaxHealth = 20f, Damage = 8f },
                new StatTierRow { MaxHealth = 40f, Damage = 12f }
            };
            var spawnConfig = ScriptableObject.CreateInstance<SpawnConfigSO>();
            Set(spawnConfig, "EnemyDefinition", knightDefinition);
            Set(spawnConfig, "StartDelay", 1f);
            // The spawn count goes 1, 2, 3, and the interval shortens from 3 s to 2 s on the last
            // tier.
            spawnConfig.SpawnTiers.Rows = new[]
            {
                new SpawnTierRow { SpawnCount = 1, SpawnInterval = 3f },
                new SpawnTierRow { SpawnCount = 2, SpawnInterval = 3f },
                new SpawnTierRow { SpawnCount = 3, SpawnInterval = 2f }
            };
            // The spawner stands at x 9, right of the dragon at x 0; CombatManager measures
            // distance along x only.
            GameObject spawner = Obj("EnemySpawner", null, 9f, 0f);
            // The one clip is played through the spawner's own AudioSource; EnemySpawner receives
            // this player as _attackSfx.
            var sfx = Add<SfxBurstPlayer>(spawner, ("_audioSource", spawner.AddComponent<AudioSource>()),
                ("_clips", new[] { Host.NewAsset<AudioClip>("knight_attack") }));
            Add<EnemySpawner>(spawner, ("_spawnConfig", spawnConfig), ("_lootSpawner", lootSpawner), ("_prewarmPerType", 3),
                ("_attackSfx", sfx));

            // HUD.
            GameObject hud = Obj("HUD");
            GameObject goldLabel = Obj("GoldCounter", hud.transform);
            Add<CounterView>(goldLabel, ("_counterChannel", gold), ("_label", goldLabel.AddComponent<TextMeshProUGUI>()));
            GameObject bar = Obj("HealthBar", hud.transform);
            Add<HealthBarView>(bar, ("_healthChannel", dragonHealth), ("_fillImage", bar.AddComponent<Image>()));

            // Its RaiseEventButton raises pauseToggle, the same channel PauseMenu gets as
            // _toggleChannel.
            GameObject pauseButton = MakeButton("PauseButton", hud.transform).gameObject;
            Add<RaiseEventButton>(pauseButton, ("_button", pauseButton.GetComponent<Button>()), ("_eventChannel", pauseToggle));
            Add<ButtonHoverSprite>(pauseButton, ("_normalSprite", Host.NewAsset<Sprite>("pause_normal")),
                ("_hoverSprite", Host.NewAsset<Sprite>("pause_hover")));

            Button featureButton = MakeButton("FeatureButton", hud.transform);
            Button buy = MakeButton("PurchaseButton", hud.transform);
            var purchase = ScriptableObject.CreateInstance<PurchaseConfigSO>();
            Set(purchase, "Price", 30);
            // The purchase costs 30 and unlocks featureButton, which gets no component of its own
            // here.
            Add<PurchaseButton>(buy.gameObject, ("_counter", counter), ("_buyButton", buy), ("_unlockButton", featureButton),
                ("_targetImage", Obj("PurchaseTarget", hud.transform).AddComponent<Image>()),
                ("_priceLabel", Label("PurchasePrice", hud.transform)), ("_config", purchase), ("_counterChannel", gold));

            // Buildings with their skill panels.
            var point = new InputAction("Point", binding: "<Mouse>/position");
            var click = new InputAction("Click", binding: "<Mouse>/leftButton");
            // Only the Magic Column's panel is kept, because the Destroy All button is placed
            // inside it.
            GameObject magicPanel = Building(DragonBuilding.MagicColumn, -7f, -3f, stats, counter, gold, point, click,
                DragonUpgradeTrack.FireDamage, DragonUpgradeTrack.FireCooldown);
            Building(DragonBuilding.DragonStatue, -7f, 0f, stats, counter, gold, point, click,
                DragonUpgradeTrack.PawDamage, DragonUpgradeTrack.PawCooldown);
            Building(DragonBuilding.Cultists, -7f, 3f, stats, counter, gold, point, click,
                DragonUpgradeTrack.MaxHealth, DragonUpgradeTrack.HpRegen);

            // The ending and Destroy All.
            GameObject ending = Obj("EndingSlideshow");
            GameObject endingRoot = Obj("EndingRoot", ending.transform);
            Image background = Obj("Background", endingRoot.transform).AddComponent<Image>();
            // The background is set to black; Show prints its colour as (0,0,0,1).
            background.color = Color.black;
            // Slides hold for 1 s, and the last one holds for 1.5 s.
            var endingController = Add<EndingSlideshowController>(ending,
                ("_root", endingRoot),
                ("_backgroundImage", background),
                ("_slideImage", Obj("Slide", endingRoot.transform).AddComponent<Image>()),
                ("_fadeOverlay", Obj("Fade", endingRoot.transform).AddComponent<CanvasGroup>()),
                ("_backButton", MakeButton("BackButton", endingRoot.transform)),
                ("_gameController", controller),
                ("_slides", new[] { Host.NewAsset<Sprite>("slide_1"), Host.NewAsset<Sprite>("slide_2"), Host.NewAsset<Sprite>("slide_3") }),
                ("_slideHoldDuration", 1f),
                ("_lastSlideHoldDuration", 1.5f),
                ("_destroyAllGoldCost", DestroyAllCost));
            // This button is added after Building has already moved the lock overlay to the end.
            Button destroyAll = MakeButton("DestroyAllButton", magicPanel.transform);
            Add<DestroyAllButton>(destroyAll.gameObject, ("_button", destroyAll), ("_coinCounter", counter),
                ("_goldChannel", gold), ("_ending", endingController));
            // Moving the overlay last again keeps it drawn over the new button, so Session.Click
            // reports it covered while the column is locked. The lookup depends on Building's
            // naming, "MagicColumn" plus "LockOverlay".
            magicPanel.transform.Find("MagicColumnLockOverlay").SetAsLastSibling();

            GameObject death = Obj("DeathScreen");
            Add<DeathScreen>(death, ("_gameController", controller), ("_deathImage", Obj("DeathImage", death.transform).AddComponent<Image>()));

            // Pause menu.
            GameObject pause = Obj("PauseMenu");
            GameObject menuRoot = Obj("PauseMenuRoot", pause.transform);
            Add<PauseMenu>(pause, ("_toggleChannel", pauseToggle), ("_menuRoot", menuRoot));
            Add<RestartButton>(MakeButton("RestartButton", menuRoot.transform).gameObject);
            Add<MenuExitButton>(MakeButton("MenuExitButton", menuRoot.transform).gameObject);
            GameObject confirm = Obj("ExitConfirmPanel", menuRoot.transform);
            confirm.AddComponent<Image>();
            Add<OpenPanelButton>(MakeButton("OpenExitConfirmButton", menuRoot.transform).gameObject, ("_panel", confirm));
            // The confirm panel stays active, and OpenPanelButton gets it as _panel.
            Add<ExitConfirmPanel>(confirm, ("_messageText", Label("Message", confirm.transform)),
                ("_confirmButton", MakeButton("ConfirmButton", confirm.transform)),
                ("_cancelButton", MakeButton("CancelButton", confirm.transform)));
        }

        /// <summary>
        /// It builds a clickable building with its skill panel, two upgrade buttons and a lock
        /// overlay with an unlock button, then returns the panel.
        /// </summary>
        private static GameObject Building(DragonBuilding building, float x, float y, DragonStatsSO stats, CoinCounter counter,
            IntEventChannelSO gold, InputAction point, InputAction click, DragonUpgradeTrack first, DragonUpgradeTrack second)
        {
            // The enum name becomes the object name and the prefix of every child name, for
            // example MagicColumnPanel or MagicColumnUnlockButton.
            GameObject go = Obj(building.ToString(), null, x, y);
            Sprite(go, building.ToString());
            // The 2 by 2 box is also the popup's _hoverCollider.
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(2f, 2f);
            GameObject outline = Obj(building + "Outline", go.transform);
            Sprite(outline, "outline");
            Add<HoverOutlineToggle>(go, ("_outlineObject", outline));

            // The panel and its lock overlay share one screen rectangle; the overlay, its last child, is drawn over the skill buttons.
            void OnPanelRect(GameObject ui) => Host.SetScreenRect(ui.AddComponent<Image>(), x + 1.5f, y - 1.25f, 4f, 2.5f);
            GameObject panel = Obj(building + "Panel", go.transform);
            OnPanelRect(panel);
            GameObject overlay = Obj(building + "LockOverlay", panel.transform);
            OnPanelRect(overlay);
            Button unlock = MakeButton(building + "UnlockButton", overlay.transform);
            Add<BuildingSkillPanelUnlock>(unlock.gameObject, ("_stats", stats), ("_building", building), ("_lockOverlay", overlay),
                ("_unlockButton", unlock), ("_priceLabel", Label(building + "UnlockPrice", overlay.transform)),
                ("_coinCounter", counter), ("_counterChannel", gold));
            // Each track gets a button plus level and price labels, all children of the panel and
            // added after the overlay.
            foreach (DragonUpgradeTrack track in new[] { first, second })
            {
                Button button = MakeButton(track + "Upgrade", panel.transform);
                Add<UpgradeButton>(button.gameObject, ("_coinCounter", counter), ("_button", button),
                    ("_levelText", Label(track + "Level", panel.transform)), ("_priceText", Label(track + "Price", panel.transform)),
                    ("_stats", stats), ("_track", track), ("_counterChannel", gold));
            }

            // The panel is both the tooltip window and the host of the TargetUiWindow2D added
            // here.
            Add<HoverPopupInputSystem>(go, ("_tooltipWindow", panel), ("_hoverCollider", box),
                ("_targetUiWindow", panel.AddComponent<TargetUiWindow2D>()),
                ("_pointerPositionAction", InputActionReference.Create(point)), ("_clickAction", InputActionReference.Create(click)));
            // The upgrade buttons and labels came after the overlay in sibling order. Moving the
            // overlay last puts it on top of them again.
            overlay.transform.SetAsLastSibling();
            return panel;
        }

        /// <summary>
        /// It sets base dragon stats and shop tracks of two levels each.
        /// </summary>
        private static DragonStatsSO DragonStats()
        {
            var so = ScriptableObject.CreateInstance<DragonStatsSO>();
            DragonCombatStats s = so.Stats;
            s.MaxHealth = 100f;
            s.HpRegenPerTick = 1;
            s.PawAttack = new DragonAttackStats { Damage = 10f, AttackCooldown = 0.5f };
            s.FireAttack = new DragonFireAttackStats { Damage = 5f, AttackCooldown = 1f };
            s.IdleAnimations = new DragonIdleAnimationStats { TailIdleInterval = 3f, WingsIdleInterval = 5f };

            DragonShopUpgrades shop = so.Shop;
            // Unlock costs are 0 for Cultists, 20 for the Statue and 40 for the Column.
            shop.Cultists.UnlockGoldCost = 0;
            // Level 1 costs 10 gold for a value of 150, and level 2 costs 30 for 200.
            shop.Cultists.MaxHealth = Track((10, 150f), (30, 200f));
            shop.Cultists.HpRegen = Track((10, 2f), (30, 4f));
            shop.DragonStatue.UnlockGoldCost = 20;
            shop.DragonStatue.PawDamage = Track((10, 15f), (30, 25f));
            shop.DragonStatue.PawCooldown = Track((10, 0.4f), (30, 0.3f));
            shop.MagicColumn.UnlockGoldCost = 40;
            shop.MagicColumn.FireDamage = Track((10, 10f), (30, 20f));
            shop.MagicColumn.FireCooldown = Track((10, 0.8f), (30, 0.5f));
            return so;
        }

        private static UpgradeTrack Track(params (int cost, float value)[] levels)
        {
            // Levels keep the order of the arguments.
            return new UpgradeTrack { Levels = Array.ConvertAll(levels, l => new UpgradeLevelRow { GoldCost = l.cost, Value = l.value }) };
        }

        private static Array PileTiers(params (int min, string sprite)[] tiers)
        {
            // GoldPileTier is a non-public nested type, so it is reached by reflection. If it is
            // not found, type is null and Array.CreateInstance throws.
            Type type = typeof(GoldPileView).GetNestedType("GoldPileTier", BindingFlags.NonPublic);
            // The array is typed as GoldPileTier[], not object[], so the component's field can
            // take it.
            Array array = Array.CreateInstance(type, tiers.Length);
            for (int i = 0; i < tiers.Length; i++)
            {
                // Set writes into this instance, and SetValue then stores it, which works whether
                // the tier is a class or a struct.
                object tier = Activator.CreateInstance(type);
                Set(tier, "minAmount", tiers[i].min);
                Set(tier, "sprite", Host.NewAsset<Sprite>(tiers[i].sprite));
                array.SetValue(tier, i);
            }

            return array;
        }

        private static void Common()
        {
            // The camera stands at z -10.
            Obj("Main Camera", null, 0f, 0f).AddComponent<Camera>().transform.position = new Vector3(0f, 0f, -10f);
            Obj("EventSystem").AddComponent<EventSystem>();
        }

        private static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f)
        {
            // SetParent is called with worldPositionStays false, and localPosition is set
            // afterwards, so x and y are always relative to the parent.
            var go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, 0f);
            return go;
        }

        private static void Sprite(GameObject go, string sprite)
        {
            go.AddComponent<SpriteRenderer>().sprite = Host.NewAsset<Sprite>(sprite);
        }

        private static Button MakeButton(string name, Transform parent)
        {
            GameObject go = Obj(name, parent);
            // The Image is added before the Button on the same object.
            go.AddComponent<Image>();
            return go.AddComponent<Button>();
        }

        private static TextMeshProUGUI Label(string name, Transform parent)
        {
            return Obj(name, parent).AddComponent<TextMeshProUGUI>();
        }

        /// <summary>Adds a component and sets its serialized fields before Awake, as a scene load does.</summary>
        private static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            // Fields are set in the order given, and a later duplicate name overwrites an earlier
            // one.
            T component = go.AddComponent<T>();
            foreach (var (field, value) in fields)
                Set(component, field, value);
            return component;
        }

        /// <summary>Sets a serialized field, or the backing field of a [field: SerializeField] property.</summary>
        public static void Set(object target, string name, object value)
        {
            // The walk goes up through base types because GetField does not return private fields
            // declared in a base class. The plain name is tried before the backing field at each
            // level, and the first match wins.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Fields) ?? t.GetField($"<{name}>k__BackingField", Fields);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
            }

            // It is reached only when no type in the chain has either field; a value of the wrong
            // type makes SetValue throw instead.
            throw new MissingFieldException(target.GetType().Name, name);
        }
    }
}
