/*
 * Builds the named heroes and enemies with fixed stats. Each method calls the Mob or PlayerHero
 * constructor with health and sanity, then an object initializer replaces the randomized default
 * Accuracy and Cooldown along with Damage, Range, Name and SpriteIndex. SpriteIndex selects the
 * battle prefab in BattleUI's sprite array, so each value must be a valid index there.
 */
using Assets.Scripts.Battle;

namespace Assets.Scripts.Player {
    public class MobFactory {
        /// <summary>
        /// Lua sets no SpriteIndex, so it stays at 0, the first battle prefab.
        /// </summary>
        public static PlayerHero MakeLua() {
            return new PlayerHero(8, 10) {
                Name = "Lua",
                Damage = 2,
                Accuracy = 0.7f,
                Cooldown = 4,
                Range = 2
            };
        }

        public static PlayerHero MakeFavo() {
            return new PlayerHero(6, 8) {
                Name = "Favo",
                Damage = 2,
                Accuracy = 0.7f,
                Cooldown = 3,
                Range = 1,
                SpriteIndex = 1
            };
        }

        public static PlayerHero MakeCouro() {
            // Couro trades the slowest hero cooldown, 7, for the highest base damage among the
            // first three heroes, 3.
            return new PlayerHero(10, 6) {
                Name = "Couro",
                Damage = 3,
                Accuracy = 0.6f,
                Cooldown = 7,
                Range = 1,
                SpriteIndex = 2
            };
        }

        public static PlayerHero MakeRosa() {
            // Rosa has the longest reach, 3, and the heaviest hit, 6, but attacks only once every
            // 15 seconds of cooldown.
            return new PlayerHero(4, 12) {
                Name = "Rosa",
                Damage = 6,
                Accuracy = 0.8f,
                Cooldown = 15,
                Range = 3,
                SpriteIndex = 3
            };
        }

        public static Mob MakeZombie() {
            // The Zombie is the only enemy here with 5 health; all enemies start with 5 sanity.
            return new Mob(Allegiance.ENEMY, 5, 5) {
                Name = "Zombie",
                Damage = 2,
                Accuracy = 0.6f,
                Cooldown = 10,
                Range = 1,
                SpriteIndex = 7
            };
        }

        public static Mob MakeSkeleton() {
            return new Mob(Allegiance.ENEMY, 10, 5) {
                Name = "Skeleton",
                Damage = 2,
                Accuracy = 0.6f,
                Cooldown = 4,
                Range = 1,
                SpriteIndex = 5
            };
        }

        public static Mob MakeWerewolf() {
            // The Werewolf hits for only 1, but its cooldown of 2 lets it swing about every two
            // seconds.
            return new Mob(Allegiance.ENEMY, 10, 5) {
                Name = "Werewolf",
                Damage = 1,
                Accuracy = 0.7f,
                Cooldown = 2,
                Range = 1,
                SpriteIndex = 4
            };
        }

        public static Mob MakePriest() {
            // The Priest and the Necromancer share sprite 6, so they look the same in battle.
            return new Mob(Allegiance.ENEMY, 6, 5) {
                Name = "Priest",
                Damage = 3,
                Accuracy = 0.7f,
                Cooldown = 7,
                Range = 2,
                SpriteIndex = 6
            };
        }

        public static Mob MakeDracula() {
            // Dracula has 20 health, the most of any mob built here.
            return new Mob(Allegiance.ENEMY, 20, 5) {
                Name = "Dracula",
                Damage = 3,
                Accuracy = 0.7f,
                Cooldown = 7,
                Range = 2,
                SpriteIndex = 8
            };
        }

        public static Mob MakeNecromancer() {
            return new Mob(Allegiance.ENEMY, 10, 5) {
                Name = "Necromancer",
                Damage = 4,
                Accuracy = 0.7f,
                Cooldown = 5,
                Range = 3,
                SpriteIndex = 6
            };
        }

        public static Mob MakeCultist() {
            // A cultist is a Priest in every stat, including the Name "Priest".
            return MakePriest();
        }
    }
}
