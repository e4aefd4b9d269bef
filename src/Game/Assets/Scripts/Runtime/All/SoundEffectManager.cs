/*
 * Preloads a fixed set of named clips and plays them through pooled AudioSource objects. playOnce
 * reuses a free source or makes a new one, parents it under the shared live holder and starts it.
 * doUpdate runs each fixed tick and moves finished sources back under the free holder,
 * deactivated. Both holders come from SystemHolder, so they must exist before playOnce or doUpdate
 * runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundEffectManager
{
    private List<AudioSource> freeList = new List<AudioSource>();
    private List<AudioSource> liveList = new List<AudioSource>();

    private Dictionary<string, SoundEffect> soundEffects = new Dictionary<string, SoundEffect>()
    {

    };

    public SoundEffectManager()
    {
        add("Back", -20);
        add("Delete", -15);
        add("Ping", -18);
        add("PlacePipe", -15);

        for (int i = 0; i < 10; i++)
        {
            // Registers footstep00 through footstep09, ten clips in all.
            add($"footstep0{i}", -25);
        }
    }

    public void playOnce(string name)
    {
        // An unregistered name throws KeyNotFoundException before any source is taken.
        SoundEffect soundEffect = soundEffects[name];


        AudioSource obj = null;
        if (freeList.Count > 0)
        {
            obj = freeList[freeList.Count - 1];
            freeList.RemoveAt(freeList.Count - 1);
            liveList.Add(obj);
        }
        else
        {
            GameObject go = new GameObject("AudioSource");
            obj = go.AddComponent<AudioSource>();
            liveList.Add(obj);
        }

        obj.gameObject.SetActive(true);
        obj.transform.parent = SystemHolder.instance.liveListObject.transform;
        soundEffect.play(obj);
    }

    public void doUpdate()
    {
        for (int i = 0; i < liveList.Count;)
        {
            // The index advances only when nothing was removed, because RemoveAt shifts the next
            // source into slot i.
            if (liveList[i].isPlaying == false)
            {
                AudioSource toKill = liveList[i];
                liveList.RemoveAt(i);
                freeList.Add(toKill);
                toKill.transform.parent = SystemHolder.instance.freeListObject.transform;
                toKill.gameObject.SetActive(false);
            }
            else
                i++;
        }
    }

    void add(string name, float volumeAdjustDb)
    {
        soundEffects[name] = SoundEffect.load(name, volumeAdjustDb);
    }
}
