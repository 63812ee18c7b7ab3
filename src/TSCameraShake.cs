/*
 * Jitters a camera around the local position captured when enabled while the shake countdown is
 * above zero, then restores it.
 */
using UnityEngine;

public class TSCameraShake : MonoBehaviour 
{
	public Transform		camTransform;

	// Amplitude of the shake. A larger value shakes the camera harder.
	public float shakeAmount = 0.7f;
	public float decreaseFactor = 1.0f;

	/// <summary>
	/// Set above zero from outside to shake; shake 0.5 with decreaseFactor 1 lasts about half a
	/// second.
	/// </summary>
	public float shake = 0f;

	Vector3 originalPos;

	void Awake()
	{
		if (camTransform == null)
		{
			camTransform = GetComponent(typeof(Transform)) as Transform;
		}
	}
	
	void OnEnable() 
	{
		// Any move made to the camera while enabled is overwritten by this position.
		originalPos = camTransform.localPosition;
	}

	void Update()
	{
		if (shake > 0) 
		{
			camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;
			shake -= Time.deltaTime * decreaseFactor;
		}
		else 
		{
			shake = 0f;
			camTransform.localPosition = originalPos;
		}
	}

}
