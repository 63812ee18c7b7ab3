using UnityEngine;

public class TSPedestal : MonoBehaviour {
	public bool allowRotation;
	public bool floating = false;
	public float floatStrength = 1f;
    private float originalY;

    // Use this for initialization
    void Start() {
        originalY = this.transform.position.y;
    }

    // Update is called once per frame
    void Update() {

		if (allowRotation) {
			this.transform.Rotate(0, 20 * Time.deltaTime, 0); // rotate around the y axis, 20 degrees per second
		}

		if (floating) {
            // Bobs around the Y captured at Start by up to floatStrength either way, following
            // Time.time with a period of 2π, about 6.3 seconds.
            this.transform.position = new Vector3(this.transform.position.x, originalY + Mathf.Sin(Time.time) * floatStrength, this.transform.position.z);
		}
	}
}
