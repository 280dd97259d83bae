/*
 * Shows a battle: it sets the act's background and foreground sprites, then creates a sprite with
 * cooldown and health bars for every mob. BattleSprite instances handle the per-mob display, and
 * this class also draws the arrow for a pending move. It registers itself as GameCore's battle UI
 * on Start.
 */
using System.Collections.Generic;
using Assets.Scripts.Battle;
using Assets.Scripts.Player;
using UnityEngine;

namespace Assets.Scripts.UI.Placeholder {
    class BattleUI : IBattleUI {
        [SerializeField]
        private GameObject[] _spritesPrefab;

        [SerializeField]
        private GameObject _arrowPrefab;

        [SerializeField]
        private GameObject _barPrefab;

        [SerializeField]
        private GameObject _cooldownBarPrefab;

        [SerializeField]
        private GameObject _noRangePrefab;

        [SerializeField]
        private Sprite[] _battleBgs;

        [SerializeField]
        private Sprite[] _battleFgs;

        [SerializeField]
        private GameObject _battleBGObject;

        [SerializeField]
        private GameObject _battleFGObject;

        private GameObject _arrow;

        private readonly List<GameObject> _sprites = new List<GameObject>();

        // Use this for initialization
        protected void Start() {
            GameCore.Instance.BattleUI = this;
        }
    
        public override void StartBattle(BattleEngine battle, int act) {
            // act indexes both sprite arrays, so each must hold an entry for every act used.
            _battleBGObject.GetComponent<SpriteRenderer>().sprite = _battleBgs[act];
            _battleFGObject.GetComponent<SpriteRenderer>().sprite = _battleFgs[act];
            foreach (Mob mob in battle.AllMobs) {
                // Spawned at x = 1000, far from the view; the BattleSprite then takes over the
                // placement.
                var sprite = Instantiate(_spritesPrefab[mob.SpriteIndex],
                    new Vector3(1000, 0, 0), Quaternion.identity) as GameObject;
                var battleSprite = sprite.GetComponent<BattleSprite>();
                battleSprite.SetMob(mob, battle, this, sprite.GetComponent<SkeletonAnimation>());
                _sprites.Add(sprite);
                // Bars are parented under this object rather than under the mob sprite, and are
                // not added to _sprites.
                battleSprite.SetCooldownBar(MakeBar(true));
                battleSprite.SetHealthBar(MakeBar(false));
            }
        }

        /// <summary>
        /// gauge true picks the cooldown bar prefab, false the health bar prefab.
        /// </summary>
        private Bar MakeBar(bool gauge) {
            var bar = (GameObject)Instantiate(gauge ? _cooldownBarPrefab : _barPrefab);
            bar.transform.SetParent(transform, true);
            return bar.GetComponent<Bar>();
        }


        /// <summary>
        /// Destroys the mob sprites made by StartBattle and empties the list for the next battle.
        /// </summary>
        public override void Clear() {
            foreach (var sprite in _sprites) {
                DestroyObject(sprite);
            }
            _sprites.Clear();
        }

        /// <summary>
        /// The arrow exists only while a move is pending; it is created on first need and destroyed
        /// once the target equals the current position.
        /// </summary>
        public override void SetMoveCursor(Mob mob, int battlePosition, int moveTo) {
            var show = battlePosition != moveTo;
            if (show && _arrow == null) {
                _arrow = (GameObject) Instantiate(_arrowPrefab);
            }
            if (!show && _arrow != null) {
                DestroyObject(_arrow);
            }
            if (show) {
                // The arrow sits half a cell short of the destination on the side facing the mob:
                // moving from 1 to 3 places it at 2.5.
                var x = BattleSprite.BattleToWorldX(moveTo + (moveTo > battlePosition ? -0.5f : +0.5f), mob.GetAllegiance());
                _arrow.transform.position = new Vector3(x, 2, 0);
            }
        }
    }
}
