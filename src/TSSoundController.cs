using UnityEngine;

/// <summary>
/// Plays the one-shots of every script and the music on its own source. The first instance is kept
/// across levels; later copies destroy themselves.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class TSSoundController : MonoBehaviour {
    public static TSSoundController instance;

    private AudioSource music;

    void Awake() {
        if (instance == null) {
            instance = this;
            music = GetComponent<AudioSource>();
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this) {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// A one-shot at position, on a source of its own that goes once the clip has played.
    /// </summary>
    public void Play(AudioClip clip, float volume, float pitch, Vector3 position) {
        GameObject oneShot = new GameObject("One shot audio");
        oneShot.transform.position = position;
        AudioSource source = oneShot.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.Play();
        Destroy(oneShot, clip.length / pitch);
    }

    public void Play(AudioClip clip, float volume, float pitch) {
        Play(clip, volume, pitch, transform.position);
    }

    public void PlayMusic(AudioClip clip, float volume, float pitch, bool loop) {
        music.clip = clip;
        music.volume = volume;
        music.pitch = pitch;
        music.loop = loop;
        music.Play();
    }

    /// <summary>
    /// true stops the music at once; false lets the current clip play to its end.
    /// </summary>
    public void StopMusic(bool now) {
        if (now) {
            music.Stop();
        }
        else {
            music.loop = false;
        }
    }
}
