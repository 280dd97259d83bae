/*
 * Shows or hides a mob's details in EventUI when the pointer enters or leaves this avatar, and
 * greys the avatar once the mob is dead. SetCharacter must run before any mouse event.
 */
using Assets.Scripts.Player;
using Assets.Scripts.UI.Placeholder;
using UnityEngine;
using UnityEngine.UI;

public class EventAvatar : MonoBehaviour {
    private EventUI _eventUi;
    private Mob _mob;

    public void OnMouseEnter() {
        if (_mob != null && _mob.IsAlive()) {
            _eventUi.ShowDetails(_mob, transform.position.x);
        }
    }

    public void OnMouseExit() {
        _eventUi.HideDetails(_mob);
    }

    public void SetCharacter(EventUI eventUi, Mob mob) {
        _eventUi = eventUi;
        _mob = mob;
    }

    protected void Update() {
        // Runs each frame, and the tint is never reset, so a dead mob stays greyed.
        if (_mob != null && _mob.IsDead()) {
            GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 0.7f);
        }
    }
}
