/*
 * Each frame casts a ray from the main camera through the last touch position and sends the hit
 * point, flattened to y 0, to whichever of the two ships is nearer, through its TSPlayer.
 */
using UnityEngine;

public class TSInput : MonoBehaviour {

	public GameObject redShip;
	public GameObject blueShip;
	
	RaycastHit hit;
	Vector3 pos;
	float distToRed;
	float distToBlue;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// With no touch, pos keeps its previous value, so the last point is raycast again.
		if (Input.touchCount > 0) {
				pos = Input.GetTouch (0).position;
		}
		
		Ray ray = Camera.main.ScreenPointToRay (pos);
		
		if(Physics.Raycast(ray,out hit,100)){
			Debug.DrawLine(transform.position, hit.point);
			Vector3 temp = hit.point;
			temp.y = 0;
			hit.point = temp;
			distToRed = Vector3.Distance(hit.point, redShip.transform.position);
			distToBlue = Vector3.Distance(hit.point, blueShip.transform.position);
			// Equal distances go to the blue ship.
			if (distToRed >= distToBlue) {
				blueShip.GetComponent<TSPlayer>().UpdateDestinationPoint(hit);
			}else{
				redShip.GetComponent<TSPlayer>().UpdateDestinationPoint(hit);
			}
		}
	}
}
