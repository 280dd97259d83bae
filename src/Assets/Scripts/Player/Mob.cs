/*
 * Models a combatant's health, sanity and combat stats and drives it in real time during a battle.
 * Each frame a BattleEngine calls UpdateBattle, which glides the mob toward its integer target
 * position and, once the cooldown has passed, attacks whatever target the engine picks if it is in
 * range. Every stat is read through GetAttributeFloat, so added Buffs change combat, healing caps
 * and the alive and sane checks alike. Visual feedback goes out through GraphicalListener, and
 * losing all sanity kills the mob.
 */
using System.Collections.Generic;
using Assets.Scripts.Battle;
using Assets.Scripts.UI;
using UnityEngine;

namespace Assets.Scripts.Player {
    /// <summary>
    /// A character/enemy, in or out of battle.
    /// </summary>
    public class Mob {
        #region Fields
        private Allegiance _allegiance;
        private readonly List<Buff> _buffs = new List<Buff>();

        private int _health;
        private int _maxHealth;
        private int _sanity;
        private int _maxSanity;

        internal int Damage;
        internal int Range;
        internal float Accuracy;
        internal float Cooldown;
        /// <summary>
        /// Counts up from the last swing; Attack resets it whether the swing hits or misses.
        /// </summary>
        private float _timeSinceAttack;
        
        /// <summary>
        /// The drawn position moves smoothly toward the integer _battlePositionTarget rather than
        /// jumping to it.
        /// </summary>
        private float _battlePosition;
        private int _battlePositionTarget;

        public string Name;
        public int SpriteIndex;
    
        #endregion

        #region Basic
        public Mob(Allegiance allegiance, int health, int sanity) {
            _allegiance = allegiance;
            _health = _maxHealth = health;
            _sanity = _maxSanity = sanity;
            Damage = 2;
            Range = 2;
            // These random defaults apply only until a factory's object initializer overwrites the
            // fields after construction.
            Accuracy = Random.Range(0.6f, 0.8f);
            Cooldown = Random.Range(3, 4f);
        }

        public IMobDisplay GraphicalListener { get; set; }
        #endregion

        #region Battle
        public void InitializeBattle(int index) {
            BattleIndex = index;
            _timeSinceAttack = 0;
        }

        /// <summary>
        /// Without teleport only the target changes and UpdatePosition glides to it; teleport also
        /// snaps the drawn position, which suits initial placement.
        /// </summary>
        public void SetBattlePosition(int pos, bool teleport = false) {
            if (teleport) _battlePosition = pos;
            _battlePositionTarget = pos;
        }

        /// <summary>
        /// Returns false for a dead mob, which then neither moves nor attacks.
        /// </summary>
        public bool UpdateBattle(float time, BattleEngine battle) {
            if (IsAlive()) {
                UpdatePosition(time);
                TryToAttack(time, battle);

                return true;
            }
            return false;
        }

        private void UpdatePosition(float time) {
            const float speed = 2f;
            var step = time * speed;
            if (GraphicalListener != null) {
                // Reports whether the mob is still short of its target before this frame's step is
                // taken.
                GraphicalListener.SetMoving(!Mathf.Approximately(_battlePosition, _battlePositionTarget));
            }
            // At 2 units a second, a frame of 0.25 s moves half a cell; MoveTowards stops exactly
            // at the target instead of passing it.
            _battlePosition = Mathf.MoveTowards(_battlePosition, _battlePositionTarget, step);
        }

        private void TryToAttack(float time, BattleEngine battle) {
            _timeSinceAttack += time;
            // Cooldown is read through GetAttribute, so it is rounded: a base of 3.4 acts as 3
            // seconds.
            if (_timeSinceAttack >= GetAttribute(MobAttribute.Cooldown)) {
                var target = battle.FindTarget(this);
                // When out of range the timer is not reset, so the mob tries again on every frame
                // until a target comes within reach.
                if (InRange(target)) {
                    Attack(target);
                    GraphicalListener.HideNoRange();
                }
                else {
                    GraphicalListener.ShowNoRange();
                }
            }
        }

        private bool InRange(Mob target) {
            // The 0.001 margin absorbs float error in the gliding positions, so a gap of 2.0000001
            // still counts as range 2.
            return target != null && Mathf.Abs(target._battlePosition - _battlePosition) <= GetAttribute(MobAttribute.Range) + 0.001f;
        }

        public bool Attack(Mob mob) {
            _timeSinceAttack = 0;
            // Random.Range(0, 1f) below Accuracy gives a hit about that often: with 0.7, about
            // seven swings in ten land.
            if (Random.Range(0, 1f) < GetAttributeFloat(MobAttribute.Accuracy)) {
                GraphicalListener.Attack();
                mob.TakeDamage(GetAttribute(MobAttribute.Damage));
                return true;
            }
            GraphicalListener.Miss();
            return false;
        }

        public bool IsAlive() {
            return GetAttribute(MobAttribute.Health) > 0;
        }

        public bool IsDead() {
            return !IsAlive();
        }

        public bool IsSane() {
            return GetAttribute(MobAttribute.Sanity) > 0;
        }

        public bool IsCrazy() {
            return !IsSane();
        }

        public void TakeDamage(int damage) {
            if (damage > 0) {
                if (GraphicalListener != null) {
                    GraphicalListener.TakeHit();
                }
                // Health may fall below zero; GetHealthPercent clamps that to 0 for display.
                _health -= damage;
                if (IsDead() && GraphicalListener != null) {
                    GraphicalListener.Die();
                }
            }
        }

        public void LoseSanity(int amount) {
            if (amount > 0) {
                _sanity -= amount;
                // Once sanity reaches zero or below, the mob is killed through TakeDamage, which
                // also fires the hit and death callbacks.
                if (IsCrazy()) {
                    // Immediate death
                    TakeDamage(999);
                }
            }
        }

        public Allegiance GetAllegiance() {
            return _allegiance;
        }

        public float GetBattlePosition() {
            return _battlePosition;
        }

        public int GetTargetBattlePosition() {
            return _battlePositionTarget;
        }

        public void MoveBy(int i) {
            _battlePositionTarget += i;
        }

        public int BattleIndex { get; private set; }
        #endregion

        #region Misc
        public float GetHealthPercent() {
            // For example 3 health of 8 gives 0.375.
            return Mathf.Clamp01((float) GetAttribute(MobAttribute.Health) / GetAttribute(MobAttribute.MaxHealth));
        }

        public float GetCooldownPercent() {
            return Mathf.Clamp01(_timeSinceAttack / GetAttribute(MobAttribute.Cooldown));
        }

        public void Heal(int amount) {
            // Dead or crazy mobs cannot be healed, and healing never goes above the buffed
            // MaxHealth.
            if (amount > 0 && IsAlive() && IsSane()) {
                _health = Mathf.Min(GetAttribute(MobAttribute.MaxHealth), _health + amount);
            }
        }

        public void HealSanity(int amount) {
            if (amount > 0 && IsAlive() && IsSane()) {
                _sanity = Mathf.Min(GetAttribute(MobAttribute.MaxSanity), _sanity + amount);
            }
        }
        #endregion

        #region Buffs
        public int GetAttribute(MobAttribute attr) {
            return Mathf.RoundToInt(GetAttributeFloat(attr));
        }

        /// <summary>
        /// Absolute buffs replace the base value, and the last matching one wins; relative buffs
        /// then add on top: base Damage 2, an absolute 5 and a +1 give 6.
        /// </summary>
        public float GetAttributeFloat(MobAttribute attr) {
            float value = GetBaseAttribute(attr);
            foreach (var buff in _buffs) {
                if (buff.Attribute == attr && buff.IsAbsolute) {
                    value = buff.Value;
                }
            }
            foreach (var buff in _buffs) {
                if (buff.Attribute == attr && !buff.IsAbsolute) {
                    value += buff.Value;
                }
            }
            return value;
        }

        private float GetBaseAttribute(MobAttribute attr) {
            switch (attr) {
                case MobAttribute.Accuracy:
                    return Accuracy;
                case MobAttribute.Cooldown:
                    return Cooldown;
                case MobAttribute.Damage:
                    return Damage;
                case MobAttribute.Health:
                    return _health;
                case MobAttribute.MaxHealth:
                    return _maxHealth;
                case MobAttribute.MaxSanity:
                    return _maxSanity;
                case MobAttribute.Range:
                    return Range;
                case MobAttribute.Sanity:
                    return _sanity;
                default:
                    return 0;
            }
        }

        public void AddBuff(Buff buff) {
            _buffs.Add(buff);
        }
        #endregion

        #region Allegiance
        /// <summary>
        /// Flipped is set only on a real change of side, and nothing here clears it.
        /// </summary>
        public void Convert(Allegiance newAllegiance) {
            if (_allegiance != newAllegiance) {
                _allegiance = newAllegiance;
                Flipped = true;
            }
        }

        public bool Flipped { get; set; }
        #endregion
    }
}
