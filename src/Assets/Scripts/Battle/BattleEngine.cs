/*
 * Runs one fight between two sides placed on integer slots: allies hold negative slots (-N..-1)
 * and enemies hold 0..M-1, so the two front lines are -1 and 0. The constructor places everyone
 * and gives each mob a battle index. Update ticks every mob, closes the gaps left by the dead and
 * drops them from the arrays, which is what lets IsBattleOver see a side empty. Mobs call back in
 * through FindTarget and MoveCharacter during their own update.
 */
using System;
using System.Linq;
using Assets.Scripts.Player;
using UnityEngine;


namespace Assets.Scripts.Battle
{
    public class BattleEngine
    {
        private Mob[] _allies;
        private Mob[] _enemies;

        /// <summary>
        /// Allies followed by enemies; rebuilt whenever the side arrays are trimmed.
        /// </summary>
        private Mob[] _all;

        public BattleEngine(Mob[] allies, Mob[] enemies)
        {
            _allies = allies;
            _enemies = enemies;
            _all = allies.Concat(enemies).ToArray();

            foreach (var mob in enemies)
            {
                mob.Convert(Allegiance.ENEMY);
                // Enemies start the fight with half of their maximum health added through Heal.
                mob.Heal(mob.GetAttribute(MobAttribute.MaxHealth) / 2);
            }

            UpdateBattlePositions(teleport: true); //teleport everyone in, so no enemy rush at start

            // Indices follow _all order, allies first, so 2 allies and 3 enemies get 0–1 and 2–4.
            var battleIndex = 0;
            foreach (var mob in _all)
                mob.InitializeBattle(battleIndex++);
        }

        public Mob[] AllMobs
        {
            get { return _all; }
        }

        public bool IsBattleOver()
        {
            // Only trimmed arrays shrink, so a side counts as gone once Update has removed its
            // dead.
            return _enemies.Length == 0 || _allies.Length == 0;
        }

        public void Update(float time)
        {
            var isTrimRequired = true;

            //update all characters
            foreach (var mob in _all)
                mob.UpdateBattle(time, this);

            //now they're all updated, let's see if any have died
            foreach(var mob in _all)
            {
                var isAlive = mob.IsAlive();
                // Stays true only while every mob is alive; a single death makes it false and
                // triggers the trim below.
                isTrimRequired &= isAlive;

                if (!isAlive)
                {
                    // Gaps are closed before the trim, while the dead mob still reports its slot.
                    FillGap(mob.GetTargetBattlePosition());
                }
            }

            //now trim the deadbeats
            if (!isTrimRequired)
                TrimMobs();
        }

        private static bool InRange(int value, int r0, int r1)
        {
            var min = Mathf.Min(r0, r1);
            var max = Mathf.Max(r0, r1);

            return value >= min && value <= max;
        }

        public void MoveCharacter(Mob mob, int pos)
        {
            var prevPos = mob.GetTargetBattlePosition();
            var side = prevPos < 0 ? _allies : _enemies;

            // Clamped onto the mover's own side: with 3 allies a request of -7 becomes -3, and
            // with 2 enemies a request of 5 becomes 1.
            pos = prevPos < 0 ? Mathf.Clamp(pos, -side.Length, -1) : Mathf.Clamp(pos, 0, side.Length - 1);
            // A move clamped back onto its own slot passes no one.
            if (pos == prevPos)
                return;

            // Step given to the mobs that are passed, opposite to the mover's own direction.
            var delta = pos < prevPos ? 1 : -1;

            // Selects the slots between the mover's old place (exclusive) and its new one.
            // Example: an ally at -1 moving to -3 gives delta 1 and range -2..-3, so the mobs at
            // -2 and -3 get MoveBy(1) while the mover at -1 is left out.
            foreach (var otherMob in side.Where(m => InRange(m.GetTargetBattlePosition(), prevPos - delta, pos)))
            {
                otherMob.MoveBy(delta);
            }

            mob.SetBattlePosition(pos, teleport: false);
        }

        private void FillGap(int position)
        {
            var side = position < 0 ? _allies : _enemies;
            // Points toward the front line: +1 for allies, -1 for enemies.
            var posDir = position < 0 ? 1 : -1;

            // Only mobs farther from the front than the dead one shift. Example: allies at -3, -2,
            // -1 with -2 dead: the mob at -3 moves to -2 and -1 stays.
            foreach (var mob in side)
                if (Mathf.Abs(mob.GetTargetBattlePosition()) > Mathf.Abs(position))
                    mob.SetBattlePosition(mob.GetTargetBattlePosition() + posDir, teleport: false);
        }

        private void TrimMobs()
        {
            _allies = _allies.Where(m => m.IsAlive()).ToArray();
            _enemies = _enemies.Where(m => m.IsAlive()).ToArray();
            _all = _allies.Concat(_enemies).ToArray();
        }

        private void UpdateBattlePositions(bool teleport)
        {
            // With 3 allies this assigns -3, -2, -1 in array order.
            for (var i = 0; i < _allies.Length; i++)
                _allies[i].SetBattlePosition(i - _allies.Length, teleport);

            for (var i = 0; i < _enemies.Length; i++)
                _enemies[i].SetBattlePosition(i, teleport);
        }

        public Mob FindTarget(Mob mob)
        {
            return FindEnemyTarget(mob);
        }

        private Mob FindEnemyTarget(Mob mob)
        {
            //find nearest enemy by battle position - this method leads
            //to clustering, but we can change it later
            Mob nearest = null;
            // Starting best distance; the first opposing mob closer than it becomes the target.
            var nearestDist = 99999.0f;

            foreach (var other in _all)
            {
                // Allegiance check skips the mob's own side, including itself.
                if (other.GetAllegiance() == mob.GetAllegiance()) continue;

                // Uses current positions, not target slots, so mobs mid-move are measured where
                // they stand.
                var dist = Mathf.Abs(other.GetBattlePosition() - mob.GetBattlePosition());
                // The strict comparison keeps the earliest mob in _all order on ties; null is
                // returned when no opposing mob beats the start value.
                if (dist < nearestDist)
                {
                    nearestDist = dist;
                    nearest = other;
                }
            }

            return nearest;
        }
    }
}
