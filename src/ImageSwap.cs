/*
 * Animates a UI Image by stepping through m_Sprites, moving to the next sprite once more than time
 * seconds have passed; ResetTime starts again from the first sprite.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (Image))]
public class ImageSwap : MonoBehaviour {

	private Image m_Image;
	public float time;
	[SerializeField] private Sprite[] m_Sprites;

	private float m_LastTime;
	private int m_Index = -1;

	void Awake() {
		m_Image = GetComponent<Image>();
	}

	// Use this for initialization
	void Start () {
		m_LastTime = Time.time;
		Next ();
	}

	public void ResetTime() {
		m_Index = -1;
		m_LastTime = Time.time;
		Next ();
	}

	// Update is called once per frame
	void Update () {
		if(Time.time - m_LastTime > time) {
			Next ();
			m_LastTime = Time.time;
		}
	}

	void Next() {
		// The index starts at -1, so the first Next shows sprite 0; with three sprites it runs 0,
		// 1, 2, 0.
		m_Index = (m_Index + 1) % m_Sprites.Length;
		if (m_Index < m_Sprites.Length) {
			m_Image.sprite = m_Sprites [m_Index];
		}
	}
}
