/*
 * Creates an audio source that plays the music clip. doUpdate restarts it whenever it has stopped,
 * so the track repeats for as long as doUpdate keeps being called.
 */
using UnityEngine;

// Keeps the game's music going.
public class MusicManager
{
    AudioSource source;

    public MusicManager()
    {
        source = new GameObject("Music").AddComponent<AudioSource>();
        source.clip = Resources.Load<AudioClip>("Music/Music");
        source.Play();
    }

    public void doUpdate()
    {
        if (!source.isPlaying)
        {
            source.Play();
        }
    }
}
