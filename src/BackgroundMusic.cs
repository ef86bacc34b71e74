/*
 * Plays the assigned clip on a looping AudioSource that survives scene loads, and offers start,
 * stop and query calls that each fetch the sibling AudioSource again.
 */
using UnityEngine;

public class BackgroundMusic : MonoBehaviour
{
    public AudioClip music;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject); // No auto-destroy on menu-level change
    }

    // Start is called before the first frame update
    void Start()
    {
        StartMusic();
    }

    public void StartMusic()
    {
        // Requires an AudioSource on the same GameObject.
        AudioSource source = GetComponent<AudioSource>();
        source.clip = music;
        source.loop = true;
        source.Play();
    }

    public void StopMusic()
    {
        AudioSource source = GetComponent<AudioSource>();
        source.Stop();
    }

    public bool IsMusicPlaying()
    {
        AudioSource source = GetComponent<AudioSource>();
        return source.isPlaying;
    }
}
