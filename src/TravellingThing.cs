/*
 * Base for scrolling objects; subclasses must override SetMultiplier.
 */
using UnityEngine;

public class TravellingThing : MonoBehaviour {
	virtual public void SetMultiplier(float multiplier) {
		throw new UnityException();
	}
}
