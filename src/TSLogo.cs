/*
 * Spins this object 60 degrees per second about its z axis while the scene in
 * TSCommons.nextSceneToLoad loads asynchronously.
 */
using System.Collections;
using UnityEngine;

public class TSLogo : MonoBehaviour {
    public Camera gameCamera;

	void Start () {
        StartCoroutine(LoadANewLevel());
    }

    IEnumerator LoadANewLevel() {
        AsyncOperation async = Application.LoadLevelAsync(TSCommons.nextSceneToLoad);
        yield return async;
        Debug.Log("Loading complete");
    }

    void Update() {
        transform.Rotate(0.0f, 0.0f, 60.0f * Time.deltaTime);
	}
}
