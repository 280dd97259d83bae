/*
 * Every Interval seconds, spawns a random prefab at a random point in an Area-sized box centred
 * here, as a child of this object.
 */
using UnityEngine;

public class ParticleSpawner : MonoBehaviour{
	public Vector3 Area;
	public float Interval = 5f;
	public GameObject[] Prefabs;

	private float timer = 0f;

	void Start () {
	
	}
	
	void Update () {
		timer += Time.deltaTime;
		if(timer > Interval){
			timer = 0f;
			Vector3 PosDelta = new Vector3(Area.x*Random.value, Area.y*Random.value, Area.z*Random.value);
			// Each offset lies in 0..Area, so subtracting Area/2 centres the spread: with Area.x
			// 4, x runs from -2 to +2.
			Vector3 genPos = transform.position-Area/2f+PosDelta;
			GameObject obj = Instantiate(Choose(Prefabs),genPos,Quaternion.identity) as GameObject;
			obj.transform.parent = transform;
		}
	}
	
	private GameObject Choose(GameObject[] Prefabs){
		return Prefabs[Random.Range(0, Prefabs.Length)];
	}

	void OnDrawGizmos(){
		Gizmos.DrawWireCube(transform.position,new Vector3(Area.x,Area.y));
	}
}
