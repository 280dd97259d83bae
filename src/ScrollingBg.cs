/*
 * Tiles a scrolling background across the camera view and moves the tiles left, moving each one
 * that leaves the view back to the right end to loop endlessly. Tiles for an act come from
 * sequentialSprites, or repeat this object's own sprite when none are set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class ListWrapper {
	public List<Sprite> Sprites;
}

public class ScrollingBg : TravellingThing {
	public List<ListWrapper> sequentialSprites;

    /// <summary>
    /// Overlap between neighbouring tiles, used to hide seams.
    /// </summary>
    public float FRESCURA = 0.05f;
    public float speed = 5f;
	List<GameObject> spritesList;
    private float multiplier = 1f;
	int currentAct;

	/// <summary>
	/// The object's own SpriteRenderer is only a template; it is removed once the tiles are built.
	/// </summary>
	void Start() {
        CreateSprites(GetComponentInParent<TravelController>().CurrentAct, true);
		Destroy(GetComponent<SpriteRenderer>());
	}

    public void CreateSprites(int act, bool force)
    {
        // Skips a rebuild for the current act unless force is set; Start forces it because
        // currentAct starts at 0.
        if (currentAct == act && force == false)
            return;
        currentAct = act;

        SpriteRenderer firstSR = GetComponent<SpriteRenderer>();
        if (spritesList != null)
        {
            // After Start has removed this object's renderer, an old tile supplies the size and
            // the fallback sprite.
            firstSR = spritesList[0].GetComponent<SpriteRenderer>();
            foreach (GameObject go in spritesList)
            {
                Destroy(go.gameObject);
            }
        }

		Camera cam = Camera.main;
		// orthographicSize is half the view height, so width is half the view width.
		float height = cam.orthographicSize;
		float width = height * cam.aspect;
		spritesList = new List<GameObject>();

		int spriteCount = -1;

		// Loops from n down to 0, making n + 1 tiles: half-width 8.9 and tile width 4 give n =
		// ceil(12.9 / 4) = 4, so 5 tiles.
		for (int i = Mathf.CeilToInt((width + firstSR.bounds.size.x)/firstSR.bounds.size.x); i >= 0; i--)
		{
			GameObject go = new GameObject();
			go.transform.parent = this.transform;

			SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
			if (this.sequentialSprites != null && this.sequentialSprites.Count > 0)
			{
				spriteCount++;
				
				if (spriteCount >= this.sequentialSprites[act].Sprites.Count)
				{
					spriteCount = 0;
				}

				// Reads the act's list from the end, cycling: with 3 sprites the tiles take
				// indices 2, 1, 0, 2, ...
				sr.sprite = this.sequentialSprites[act].Sprites[this.sequentialSprites[act].Sprites.Count - spriteCount - 1];
			}
			else
			{
				sr.sprite = firstSR.sprite;
			}
			spritesList.Add(go);

			// x equals (width - i * FRESCURA) * i: with width 4 and FRESCURA 0.05, i = 2 gives
			// 7.8.
			go.transform.localPosition = new Vector3(sr.bounds.size.x - i*FRESCURA, 0, 0)*i;
		}
	}

	void Update() {
		foreach (GameObject go in spritesList) {
			Vector3 pos = go.transform.localPosition;
			pos.x -= Time.deltaTime * speed * multiplier;
            go.transform.localPosition = pos;
			
			Camera cam = Camera.main;
			float height = cam.orthographicSize;
			float width = height * cam.aspect;

			SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
			// Once a tile's right edge passes -width, it is moved to the right end of the row.
			if (sr.bounds.max.x < -width) {
				pos.x = maxRight(spritesList);
                go.transform.localPosition = pos;
			}
		}	
	}
	
	private float maxRight(List<GameObject> spritesList) {
		float max = float.NegativeInfinity;
		foreach (GameObject go in spritesList) {
			SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
			// Half a tile past the rightmost right edge, less FRESCURA, is where the recycled tile
			// goes.
			max = Mathf.Max(sr.bounds.max.x + sr.bounds.size.x/2, max);
		}

		return max-FRESCURA;
	}
	
	override public void SetMultiplier(float multiplier) {
		this.multiplier = multiplier;
	}
}
