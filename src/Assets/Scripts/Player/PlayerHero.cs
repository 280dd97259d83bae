/*
 * A Mob that always starts on the FRIENDLY side.
 */
using Assets.Scripts.Battle;

namespace Assets.Scripts.Player {
    public class PlayerHero : Mob {
        public PlayerHero(int hp, int sanity) : base(Allegiance.FRIENDLY, hp, sanity) {
        }
    }
}
