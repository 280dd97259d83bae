/*
 * Holds the party's persistent state between battles and events: the hero roster, story flags,
 * gold, current act and cultist count. Helpers filter the roster by living or dead, or run a
 * HeroDelegate over every hero or over n random heroes. Health and sanity changes go through each
 * hero's own Heal and HealSanity rules.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Events;
using Assets.Scripts.Player;
using UnityEngine;

namespace Assets.Scripts.Core {
    public class PlayerStats {
        private int _gold;
        public delegate void HeroDelegate(PlayerHero hero);
        private readonly Dictionary<string, bool> _flags = new Dictionary<string, bool>();

        public PlayerStats() {
            PlayerCharacters = new[] {MobFactory.MakeLua(), MobFactory.MakeFavo(), MobFactory.MakeCouro()};
            CurrentAct = Act.Act_1;
            Gold = 30;
        }

        public PlayerHero[] PlayerCharacters { get; private set; }

        /// <summary>
        /// A name that was never set leaves the out value at its default, so it reads as false.
        /// </summary>
        public bool GetFlag(string name) {
            bool value;
            _flags.TryGetValue(name, out value);
            return value;
        }

        /// <summary>
        /// Remove then Add overwrites any existing entry instead of throwing on a duplicate key.
        /// </summary>
        public void SetFlag(string name, bool value) {
            _flags.Remove(name);
            _flags.Add(name, value);
        }

        public Act CurrentAct { get; set; }

        /// <summary>
        /// Only living heroes count, so a dead hero with a matching name returns false.
        /// </summary>
        public bool HasCharacter(string name) {
            return PlayerCharacters.Any(c => c.IsAlive() && c.Name == name);
        }

        /// <summary>
        /// Builds a new array on each read, so callers can't change the roster through it.
        /// </summary>
        public PlayerHero[] LivingCharacters {
            get { return PlayerCharacters.Where(p => p.IsAlive()).ToArray(); }
        }

        public PlayerHero[] DeadCharacters {
            get { return PlayerCharacters.Where(p => !p.IsAlive()).ToArray(); }
        }

        public PlayerHero RandomHero() {
            return LivingCharacters.RandomElement();
        }

        public void ForAllHeroes(HeroDelegate d) {
            foreach (var hero in PlayerCharacters) {
                d(hero);
            }
        }

        /// <summary>
        /// A shuffled copy is walked, so the roster order is untouched; n must be at most the
        /// roster size or list[i] goes out of range.
        /// </summary>
        public void ForNHeroes(int n, HeroDelegate d) {
            var list = new List<PlayerHero>(PlayerCharacters);
            list.Shuffle();
            for (var i = 0; i < n; i++) {
                d(list[i]);
            }
        }

        /// <summary>
        /// Heal and HealSanity do nothing for dead or crazy heroes, so resting only restores 3 of
        /// each to heroes still able to fight.
        /// </summary>
        public void Rest() {
            foreach (var hero in PlayerCharacters) {
                hero.Heal(3);
                hero.HealSanity(3);
            }
        }

        public int Gold {
            get { return _gold; }
            // Clamped at zero: with 10 gold, spending 25 leaves 0 rather than -15.
            set { _gold = Mathf.Max(0, value); }
        }

        public int CultistsDefeated { get; set; }

        public void AddHero(PlayerHero newHero) {
            var list = PlayerCharacters.ToList();
            list.Add(newHero);
            PlayerCharacters = list.ToArray();
        }

        /// <summary>
        /// Dead heroes are dropped for good, so later calls to DeadCharacters find none of them.
        /// </summary>
        public void RemoveDead() {
            PlayerCharacters = LivingCharacters;
        }
    }
}
