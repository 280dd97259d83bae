using Assets.Scripts.Player;

namespace Assets.Scripts.Core
{
    /// <summary>
    /// What a running event and its node effects may ask of the game.
    /// </summary>
    public interface ICore
    {
        PlayerStats PlayerStats { get; }

        void EndEvent();

        void SuspendEvent();

        void StartBattle(params Mob[] enemies);

        void GoToMainMenu();

        void GoToCredits();
    }
}
