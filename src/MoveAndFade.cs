/*
 * Moves the object by Speed every frame and destroys it when its distance budget runs out or when
 * it leaves view after having been seen.
 */
using UnityEngine;

public class MoveAndFade : MonoBehaviour {

    public Vector2 Speed;
    bool wasVisible;
    public float maxDistance = 4.0f;

	// Update is called once per frame
	void Update () {

        transform.position += new Vector3(Speed.x, Speed.y, 0) * Time.deltaTime;

        // The budget drops per frame, not per second: speed 2 costs 0.002 a frame, so the default
        // 4.0 lasts 2000 frames.
        maxDistance -= Speed.magnitude * 0.001f;

        if (maxDistance <= 0f)
        {
            Destroy(this.gameObject);
        }

        if (!wasVisible && renderer.isVisible)
        { wasVisible = true; }

        if (wasVisible && !renderer.isVisible)
        { Destroy(this.gameObject); }

	}

}
