/*
 * Plays one Spine animation on track 1 at a set speed, looping unless removeOnEnd, which destroys
 * the object on completion.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine;

public class PlayAnim : TravellingThing{

	public string animation;
	public bool removeOnEnd = false;
	public float speed = 1f;
	
	SkeletonAnimation skeleton;

	void Start () {
		skeleton =  GetComponent<SkeletonAnimation>();
		skeleton.skeleton.SetBonesToSetupPose();
		skeleton.state.SetAnimation(1, animation, !removeOnEnd);
		skeleton.timeScale = speed;
		if(removeOnEnd){
			skeleton.state.Complete += delegate {
				Destroy(gameObject);
			};
		}
	}
	
	public override void SetMultiplier (float multiplier)
	{
		// Scales the base speed, so speed 1.5 with multiplier 2 gives timeScale 3.
		skeleton.timeScale = (speed * multiplier);
	}
}
