/*
 * Manages music and sound volume and fades. BGMVolume and SoundVolume are static settings shared
 * by all code. Awake registers this instance's two music sources and resets the fade table. Each
 * fade runs as a coroutine on GameManager.GM.AudioScp, one per source, so a new fade on a source
 * stops the one already running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {
    public delegate void Event();

    public AudioSource BGMSource;
    public AudioSource SoundSource;
    public AudioSource MapPoolBGM;

    public static List<AudioSource> BGMSourceList = new List<AudioSource>();
    private static Dictionary<AudioSource, IEnumerator> Fading = new Dictionary<AudioSource, IEnumerator>();

    private static float _BGMVolume = 1f;
    public static float BGMVolume {
        get { return _BGMVolume; }
        set {
            _BGMVolume = value;
            foreach (AudioSource a in BGMSourceList) {
                // Only sources that are playing take the new volume. A stopped source picks it up
                // when it fades in, because a fade-in targets BGMVolume.
                if (a.isPlaying) a.volume = value;
            }
        }
    }
    private static float _SoundVolume = 1f;
    public static float SoundVolume {
        get { return _SoundVolume; }
        set {
            _SoundVolume = value;
            // The setter reaches the sound source through GameManager.GM, so GM must already be
            // set up.
            GameManager.GM.AudioScp.SoundSource.volume = value;
        }
    }

    void Awake() {
        // Replaces the static list and table, so the most recent AudioManager's sources are the
        // ones that get tracked.
        BGMSourceList = new List<AudioSource> { BGMSource, MapPoolBGM };
        Fading = new Dictionary<AudioSource, IEnumerator>();
        SoundSource.volume = SoundVolume;
    }

    public static void AudioFadeIn(AudioSource Source, float FadeTime, float Delay = 0) {
        Fade(Source, BGMVolume, FadeTime, Delay, null);
    }

    public static void AudioFadeOut(AudioSource Source, float FadeTime, float Delay = 0, Event After = null) {
        Fade(Source, 0f, FadeTime, Delay, After);
    }

    private static void Fade(AudioSource Source, float To, float FadeTime, float Delay, Event After) {
        AudioManager AM = GameManager.GM.AudioScp;
        // Stopping the old coroutine means its After callback never runs.
        if (Fading.ContainsKey(Source)) AM.StopCoroutine(Fading[Source]);
        Fading[Source] = Fade_IE(Source, To, FadeTime, Delay, After);
        AM.StartCoroutine(Fading[Source]);
    }

    private static IEnumerator Fade_IE(AudioSource Source, float To, float FadeTime, float Delay, Event After) {
        yield return new WaitForSeconds(Delay);
        // A stopped source starts from silence, while a source that is already playing fades from
        // its current volume.
        if (To > 0 && !Source.isPlaying) {
            Source.volume = 0f;
            Source.Play();
        }
        float From = Source.volume;
        // With From 0.2, To 1 and FadeTime 1, the volume is 0.6 at T = 0.5. With FadeTime 0 the
        // loop is skipped and the volume jumps straight to To.
        for (float T = 0; T < FadeTime; T += Time.deltaTime) {
            Source.volume = Mathf.Lerp(From, To, T / FadeTime);
            yield return null;
        }
        Source.volume = To;
        // Fading out to 0 also stops the source. The entry is removed before After runs, so After
        // can start a new fade on the same source.
        if (To == 0) Source.Stop();
        Fading.Remove(Source);
        if (After != null) After();
    }

    public void PlaySound(string Name, float Volume) {
        PlaySound(Resources.Load<AudioClip>("Audio/Sound/" + Name), Volume);
    }

    public void PlaySound(AudioClip Clip, float Volume) {
        // A clip that failed to load is null and plays nothing.
        if (Clip != null) SoundSource.PlayOneShot(Clip, Volume);
    }
}
