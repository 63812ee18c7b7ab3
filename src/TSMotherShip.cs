using UnityEngine;

public class TSMotherShip : MonoBehaviour {
    public float speed = 1.0f;
    public GameObject targetToFollow;
    
    Vector3 aux;
	Vector3 initialPos;

    // Use this for initialization
    void Start () {
        initialPos = transform.position;
    }
    
    // Update is called once per frame
    void Update () {
        // Only the Z of the lerped point is added to the start position, so X and Y always stay at
        // their start values.
        aux = Vector3.Lerp(initialPos, targetToFollow.transform.position * -1.0f, Time.deltaTime * speed);
        aux.x = 0.0f;
        aux.y = 0.0f;
        transform.position = initialPos + aux;
	}
}
