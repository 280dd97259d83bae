namespace Assets.Scripts.Battle
{
    /// <summary>
    /// PLAYER is the heroes' side under the name BattleSprite reads.
    /// </summary>
    public enum Allegiance
    {
        FRIENDLY,
        ENEMY,
        PLAYER = FRIENDLY
    }
}
