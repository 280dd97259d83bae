namespace Assets.Scripts.Player {
    public enum MobAttribute {
        Health,
        MaxHealth,
        Sanity,
        MaxSanity,
        Damage,
        Range,
        Accuracy,
        Cooldown
    }
}
