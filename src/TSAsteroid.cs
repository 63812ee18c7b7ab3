using UnityEngine;

/// <summary>
/// Bullets and missiles take its hitpoints and a ship's contact sets them to -1. At 0 or below it
/// explodes and is destroyed.
/// </summary>
public class TSAsteroid : MonoBehaviour {
    public float hitpoints = 3.0f;
    public GameObject explosion;

    void Update() {
        if (hitpoints <= 0.0f) {
            if (explosion) {
                GameObject explo = Instantiate(explosion, transform.position, transform.rotation) as GameObject;
                Destroy(explo, 2.0f);
            }
            Destroy(gameObject);
        }
    }
}
