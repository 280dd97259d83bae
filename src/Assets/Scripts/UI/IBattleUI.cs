using Assets.Scripts.Battle;
using Assets.Scripts.Player;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public abstract class IBattleUI : MonoBehaviour
    {
        public abstract void StartBattle(BattleEngine battle, int act);

        public abstract void Clear();

        /// <summary>
        /// Shows where a dragged mob would move; from equal to to hides it.
        /// </summary>
        public abstract void SetMoveCursor(Mob mob, int from, int to);
    }
}
