/*
 * Plays Clip at Volume through the shared AudioManager after a random delay, then starts a new
 * wait, looping for as long as the object lives. Each enable starts a new loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AmbientSoundBehaviour : MonoBehaviour
{
    [Header("索引")]
    public string Index;

    [Header("音效片段")]
    public AudioClip Clip;

    [Header("時間區間")]
    public int TimeMin;
    public int TimeMax;

    [Header("音量")]
    [Range(0f, 1f)]
    public float Volume = 1;

    static AudioManager AudioScp;
    IEnumerator TickRoutine;
    void Start()
    {
        if (AudioScp == null)
        {
            AudioScp = GameManager.GM.AudioScp;
        }
    }

    void TickStart()
    {
        // Stores the running coroutine so TickStop stops the latest one.
        StartCoroutine(TickRoutine = Tick());
    }
    void TickStop()
    {
        StopCoroutine(TickRoutine);
    }
    void OnDestroy()
    {
        TickStop();
    }
    void OnEnable()
    {
        TickStart();
    }
    IEnumerator Tick()
    {
        // Random.Range with ints excludes the maximum, so TimeMin 3 and TimeMax 6 wait 3, 4 or 5
        // seconds.
        yield return new WaitForSeconds(Random.Range(TimeMin, TimeMax));
        if (Clip != null)
        {
            AudioScp.PlaySound(Clip, Volume);
            TickStart();
        }
    }
}
