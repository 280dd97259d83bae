namespace Assets.Scripts.UI
{
    /// <summary>
    /// What a mob shows of itself in battle.
    /// </summary>
    public interface IMobDisplay
    {
        void Attack();

        void Miss();

        void TakeHit();

        void Die();

        void SetMoving(bool moving);

        void ShowNoRange();

        void HideNoRange();
    }
}
