using Assets.Scripts.Player;

namespace Assets.Scripts.UI
{
    public interface IEventUI
    {
        void Clear();

        void SetupAvatars(PlayerHero[] heroes);

        void ShowActTitle(string[] lines);

        void ShowText(string text);

        /// <summary>
        /// A click on option n calls picked(n).
        /// </summary>
        void ShowOptions(string[] labels, GameCore.OptionPicked picked);
    }
}
