/*
 * Draws one Mob during battle with a Spine skeleton and receives its display callbacks for
 * attacks, hits, death and the range warning. SetMob wires it to the mob and engine, and the bars
 * must be given through SetHealthBar and SetCooldownBar before the first Update, which positions
 * the sprite from the mob's battle position and refreshes both bars. A player-side sprite can be
 * dragged: a press selects it, holding shows a move cursor through the battle UI, and release asks
 * the engine to move the mob. A static holder lets only one sprite be dragged at a time.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Core;
using Assets.Scripts.Player;
using System;
using System.Collections;
using UnityEngine;
using Spine;

namespace Assets.Scripts.UI.Placeholder
{
    internal class BattleSprite : MonoBehaviour, IMobDisplay
    {
        public GameObject hitAnimation;
        public GameObject noRangePrefab;

        private Mob _mob;
        private SkeletonAnimation _animation;
        private BattleEngine _battle;
        private IBattleUI _battleUI;
        
        private bool _selected;
        /// <summary>
        /// Shared by all sprites; non-null while any sprite is being dragged.
        /// </summary>
        private static BattleSprite _selectionHolder;

        private Bar _cooldownBar;
        private Bar _healthBar;

        private GameObject _noRangeUI;

        public void SetMob(Mob mob, BattleEngine battle, IBattleUI battleUI, SkeletonAnimation animation)
        {
            if (mob == null) { throw new Exception("Mob can't be null"); }

            _mob = mob;
            _battle = battle;
            _battleUI = battleUI;
            _mob.GraphicalListener = this;
            _animation = animation;


            // Track 1 loops Idle until an attack replaces it.
            _animation.state.SetAnimation(1, "Idle", true);

            if (_mob.Flipped)
            {
                _animation.skeleton.flipX = true;
            }

            
        }

        protected void OnDestroy()
        {
            // Frees the drag lock if this sprite is destroyed mid-drag; otherwise no sprite could
            // be selected again.
            if (_selectionHolder == this)
                _selectionHolder = null;

            //If there's no bar, it's already been destroyed (maybe needs a better fix)
            if (_cooldownBar)
                Destroy(_cooldownBar.gameObject);

            if (_healthBar)
                Destroy(_healthBar.gameObject);

            // Detaches so the mob no longer calls back into a destroyed display.
            _mob.GraphicalListener = null;
        }

        protected void Update()
        {
            if (_mob.IsAlive())
            {
                // Depth is offset by battle index, e.g. index 3 sits at z -0.03, so overlapping
                // sprites keep a fixed order.
                transform.position = new Vector3(BattleToWorldX(_mob.GetBattlePosition(), _mob.GetAllegiance()), -2.15f, -_mob.BattleIndex / 100f);
                UpdateBarPosition(_healthBar, new Vector2(0f, 290f));
                UpdateBarPosition(_cooldownBar, new Vector2(0f, 380f));
            }

            if (_selected)
            {
                //work out which character this is closest to
                var mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                var mouseBPos = WorldToBattleX(mouse.x, _mob.GetAllegiance());
                var myBPos = _mob.GetBattlePosition();
                // The cast truncates toward zero: a mob at -2 with the mouse at battle x -3.6 gets
                // offset -1 and target slot -3.
                var offset = (int)(mouseBPos - myBPos);
                var targetSlot = (int)(_mob.GetBattlePosition() + offset);
                var currentSlot = (int)_mob.GetBattlePosition();

                // While the button is held only the cursor is updated; nothing moves yet.
                if (Input.GetMouseButton(0))
                    _battleUI.SetMoveCursor(_mob, currentSlot, targetSlot);
                else
                {
                    _battleUI.SetMoveCursor(_mob, currentSlot, currentSlot);
                    _selected = false;
                    _selectionHolder = null;

                    // A target off the mob's side is clamped by MoveCharacter.
                    if (offset != 0)
                        _battle.MoveCharacter(_mob, targetSlot);
                }
            }

            _healthBar.SetValue(_mob.GetHealthPercent(), false);
            _cooldownBar.SetValue(_mob.GetCooldownPercent());
        }

        public static float BattleToWorldX(float battleX, Allegiance side)
        {
            // Slots are 2 world units apart and each side is pushed 1 unit outward: ally slot -1
            // maps to -1.2 and enemy slot 0 to 2.8.
            return (battleX * 2f) + 1.8f + GetSideOffset(side);
        }

        public static float WorldToBattleX(float worldX, Allegiance side)
        {
            // Inverse of BattleToWorldX: world x 4.8 on the enemy side gives slot 1.
            return (worldX - 1.8f - GetSideOffset(side)) / 2f;
        }

        private static float GetSideOffset(Allegiance side)
        {
            return side == Allegiance.PLAYER ? -1 : 1;
        }

        public void Attack()
        {
            StartCoroutine(PlayAttackAnimation());
        }

        private IEnumerator PlayAttackAnimation()
        {
            _animation.Reset();
            // Attack plays once on track 1 and looping Idle is queued to follow it with no delay.
            _animation.state.SetAnimation(1, "Attack", false);
            _animation.state.AddAnimation(1, "Idle", true, 0f);

            // All the work happens before this single yield.
            yield return 0;
        }

        public void Die()
        {
            Destroy(gameObject);
        }

        public void TakeHit()
        {
            // The effect is placed 1.5 units up and 5 units along -z from the sprite.
            Instantiate(hitAnimation, transform.position + new Vector3(0f, 1.5f, -5f), Quaternion.identity);
        }

        public void SetMoving(bool moving)
        {
            //no-op, yet
        }

        public void Miss()
        {
            //no-op here yet
        }

        protected void OnMouseDown()
        {
            // Ignored while another sprite holds the selection and for mobs not on the player
            // side.
            if (_selectionHolder == null && _mob.GetAllegiance() == Allegiance.PLAYER)
            {
                _selected = true;
                _selectionHolder = this;
            }
        }

        public void SetCooldownBar(Bar bar)
        {
            _cooldownBar = bar;
            bar.SetColour(Color.white, Color.white);
        }

        public void SetHealthBar(Bar bar)
        {
            _healthBar = bar;
            bar.SetColour(Color.red, Color.white);
        }

        private void UpdateBarPosition(Bar bar, Vector2 offset)
        {
            bar.transform.localPosition = GetScreenPosition(transform, GlobalCanvas.Instance) + new Vector3(offset.x, offset.y, 0f);
        }

        /// <summary>
        /// Converts a world position to coordinates relative to the canvas centre, scaled to the
        /// canvas size: a point at the screen centre gives (0,0), one at the right edge gives x =
        /// width/2.
        /// </summary>
        public static Vector3 GetScreenPosition(Transform transform, Canvas canvas)
        {
            float width = canvas.GetComponent<RectTransform>().sizeDelta.x;
            float height = canvas.GetComponent<RectTransform>().sizeDelta.y;
            float x = Camera.main.WorldToScreenPoint(transform.position).x / Screen.width;
            float y = Camera.main.WorldToScreenPoint(transform.position).y / Screen.height;
            return new Vector3(width * x - width/2, y * height - height/2);
        }

        public void ShowNoRange()
        {
            // At most one warning exists at a time; repeated calls while it is shown do nothing.
            if (_noRangeUI == null)
            {
                _noRangeUI = Instantiate(noRangePrefab, transform.position + new Vector3(0f, 4.98f, 0.02f), Quaternion.identity) as GameObject;
                _noRangeUI.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "Show", false);
                // Parented so the warning follows the sprite.
                _noRangeUI.transform.parent = this.transform;
            }
        }

        public void HideNoRange()
        {
            if (_noRangeUI != null)
            {
                var ani = _noRangeUI.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "Hide", false);
                // Captured locally because the field is cleared below, before the Hide animation
                // completes.
                var hidden = _noRangeUI;
                ani.Complete += delegate(Spine.AnimationState state, int index, int loopCount)
                {
                    Destroy(hidden);
                };
                // Clearing now lets ShowNoRange create a fresh warning while this one is still
                // hiding.
                _noRangeUI = null;
            }
        }
    }
}
