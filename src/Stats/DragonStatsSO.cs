/*
 * Keeps the dragon's level-0 combat values and its shop data in one asset, and turns enum keys
 * into the nested shop data. The shop has three sections, each with a Gold unlock cost and two
 * upgrade tracks, and GetTrack maps the six track enum values onto those six tracks.
 * TryGetLevelRow and GetMaxLevel both go through GetTrack, so an unmapped enum value or an
 * unfilled track reads as having no rows instead of throwing.
 */
using System;
using UnityEngine;

namespace BrateRex.Stats
{
    /// <summary>
    /// База статов дракона в SO (уровень 0):
    /// здоровье, реген, атака лапой, атака огнём и idle-анимации,
    /// а также магазин: стоимость разблокировки зданий и таблицы уровней апгрейдов.
    /// </summary>
    [CreateAssetMenu(fileName = "DragonStats", menuName = "Game/Dragon Stats")]
    public class DragonStatsSO : ScriptableObject
    {
        [field: Tooltip("Статы дракона: здоровье, атака лапой и атака огнём (уровень 0).")]
        [field: SerializeField] public DragonCombatStats Stats { get; private set; } = new DragonCombatStats();

        [field: Tooltip("Магазин: разблокировка зданий и таблицы уровней апгрейдов.")]
        [field: SerializeField] public DragonShopUpgrades Shop { get; private set; } = new DragonShopUpgrades();

        /// <summary>Сколько Gold стоит разблокировка панели здания (0 = бесплатно).</summary>
        public int GetUnlockGoldCost(DragonBuilding building)
        {
            // Any building value not listed here yields 0, which callers cannot tell apart from a
            // free unlock.
            return building switch
            {
                DragonBuilding.Cultists => Shop.Cultists.UnlockGoldCost,
                DragonBuilding.DragonStatue => Shop.DragonStatue.UnlockGoldCost,
                DragonBuilding.MagicColumn => Shop.MagicColumn.UnlockGoldCost,
                _ => 0
            };
        }

        /// <summary>Таблица уровней для указанного трека (магазин).</summary>
        public UpgradeTrack GetTrack(DragonUpgradeTrack track)
        {
            // Returns null for an unlisted value; the two methods below treat that the same as a
            // track with no Levels array.
            return track switch
            {
                DragonUpgradeTrack.MaxHealth => Shop.Cultists.MaxHealth,
                DragonUpgradeTrack.HpRegen => Shop.Cultists.HpRegen,
                DragonUpgradeTrack.PawDamage => Shop.DragonStatue.PawDamage,
                DragonUpgradeTrack.PawCooldown => Shop.DragonStatue.PawCooldown,
                DragonUpgradeTrack.FireDamage => Shop.MagicColumn.FireDamage,
                DragonUpgradeTrack.FireCooldown => Shop.MagicColumn.FireCooldown,
                _ => null
            };
        }

        /// <summary>
        /// The level is used directly as the row index: with three rows, levels 0, 1 and 2 return
        /// rows 0 to 2, while level 3 or any negative level returns false and leaves row at its
        /// default.
        /// </summary>
        public bool TryGetLevelRow(DragonUpgradeTrack track, int currentLevel, out UpgradeLevelRow row)
        {
            row = default;
            var t = GetTrack(track);
            if (t?.Levels == null || currentLevel < 0 || currentLevel >= t.Levels.Length)
                return false;
            row = t.Levels[currentLevel];
            return true;
        }

        /// <summary>
        /// Counts rows, so it equals the first level for which TryGetLevelRow fails; a missing
        /// track or Levels array gives 0.
        /// </summary>
        public int GetMaxLevel(DragonUpgradeTrack track) => GetTrack(track)?.Levels?.Length ?? 0;
    }

    [Serializable]
    public class DragonCombatStats
    {
        [Header("Здоровье")]
        [Tooltip("Максимальное здоровье дракона.")]
        [Min(1f)] public float MaxHealth = 100f;

        /// <summary>
        /// Stored as an int, so each tick restores a whole number of HP.
        /// </summary>
        [Tooltip("Реген HP за тик (тик раз в 0.5 с). 0 — регена нет.")]
        [Min(0)] public int HpRegenPerTick;

        [Header("Атака лапой")]
        public DragonAttackStats PawAttack;

        [Header("Атака огнём")]
        public DragonFireAttackStats FireAttack;

        [Header("Idle-анимации (хвост / крылья)")]
        public DragonIdleAnimationStats IdleAnimations;

        /// <summary>Копия статов, чтобы не мутировать ассет.</summary>
        public static DragonCombatStats CloneFrom(DragonCombatStats source)
        {
            // A null source gives a fresh instance with the field defaults, so MaxHealth is 100
            // and regen is 0 instead of failing.
            if (source == null)
                return new DragonCombatStats();

            return new DragonCombatStats
            {
                MaxHealth = source.MaxHealth,
                HpRegenPerTick = source.HpRegenPerTick,
                PawAttack = source.PawAttack,
                FireAttack = source.FireAttack,
                IdleAnimations = source.IdleAnimations
            };
        }
    }

    [Serializable]
    public class UpgradeTrack
    {
        /// <summary>
        /// Indexed by level in TryGetLevelRow; its length is the track's maximum level.
        /// </summary>
        public UpgradeLevelRow[] Levels;
    }

    [Serializable]
    public class CultistsShopSection
    {
        [Tooltip("Gold за разблокировку skill-панели. 0 — бесплатно.")]
        [Min(0)]
        public int UnlockGoldCost;

        public UpgradeTrack MaxHealth;
        public UpgradeTrack HpRegen;
    }

    [Serializable]
    public class DragonStatueShopSection
    {
        [Tooltip("Gold за разблокировку skill-панели. 0 — бесплатно.")]
        [Min(0)]
        public int UnlockGoldCost;

        public UpgradeTrack PawDamage;
        public UpgradeTrack PawCooldown;
    }

    [Serializable]
    public class MagicColumnShopSection
    {
        [Tooltip("Gold за разблокировку skill-панели. 0 — бесплатно.")]
        [Min(0)]
        public int UnlockGoldCost;

        public UpgradeTrack FireDamage;
        public UpgradeTrack FireCooldown;
    }

    [Serializable]
    public class DragonShopUpgrades
    {
        /// <summary>
        /// Each section starts as a new instance, so a freshly created asset already has all three
        /// sections for the lookups above to read.
        /// </summary>
        public CultistsShopSection Cultists = new CultistsShopSection();
        public DragonStatueShopSection DragonStatue = new DragonStatueShopSection();
        public MagicColumnShopSection MagicColumn = new MagicColumnShopSection();
    }
}
