/*
 * Moves one sprite left at speed times the current multiplier. An event sprite stops the travel
 * and runs its action when it nears x = 0.
 */
using UnityEngine;

public class ScrollingSprite : TravellingThing {
	public float speed = 5f;
	public bool isEvent;
	public System.Action action;

    private float multiplier = 1f;

	void Update () {
		Vector3 pos = transform.localPosition;
		pos.x -= Time.deltaTime * speed * multiplier;
		transform.localPosition = pos;
		
		Camera cam = Camera.main;
		float height = cam.orthographicSize;
		float width = height * cam.aspect;
		
		SpriteRenderer sr = GetComponent<SpriteRenderer>();

		if (isEvent && pos.x < 0.1f) {
			// Clearing isEvent makes the stop and the action happen only once.
			isEvent = false;
			GetComponentInParent<TravelController>().Stop(0f);

			if (action != null)
				action();
		}
		// Destroyed once fully past the left of the view.
		if (sr.bounds.max.x < -width) {
			Destroy(gameObject);
		}
	}

	override public void SetMultiplier(float multiplier) {
		this.multiplier = multiplier;
	}
}
