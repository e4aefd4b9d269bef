/*
 * Pairs a clip loaded from Resources under Sound/ with a fixed decibel offset. play adds a
 * per-call offset to it, converts the total to a linear volume and starts the given source.
 */
using System;
using UnityEngine;

public struct SoundEffect
{
    AudioClip clip;
    public float volumeAdjustDb { get; private set; }

    public void play(AudioSource audioSource, float volumeAdjustDb = 0)
    {
        audioSource.clip = clip;
        float vol = this.volumeAdjustDb + volumeAdjustDb;
        // At -60 dB or below the source is muted outright. Otherwise the value is converted, e.g.
        // -20 dB gives 10^(-20/20) = 0.1.
        if (vol <= -60)
            audioSource.volume = 0;
        else
            audioSource.volume = decibelToLinear(vol);

        audioSource.Play();
    }

    public static SoundEffect load(string name, float volumeAdjustDb)
    {
        var inner = Resources.Load<AudioClip>("Sound/" + name);
        SUtil.ReleaseAssert(inner != null);

        return new SoundEffect
        {
            clip = inner,
            volumeAdjustDb = volumeAdjustDb
        };
    }

    public static float linearToDecibel(float linear)
    {
        // Inverse of decibelToLinear, e.g. 0.1 gives 20 * -1 = -20 dB.
        return 20f * MathF.Log10(linear);
    }

    public static float decibelToLinear(float decibel)
    {
        return MathF.Pow(10f, decibel / 20f);
    }
}
