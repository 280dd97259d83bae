/*
 * Holds one attribute modifier; the statue curse adds Cooldown 1.
 */
namespace Assets.Scripts.Player
{
    public class Buff
    {
        public MobAttribute Attribute;
        public float Value;
        public bool IsAbsolute;
        public bool Reclaimable;
    }
}
