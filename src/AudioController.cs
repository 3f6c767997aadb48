using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One audio player for the whole run. It survives scene loads, so the music and the sound
/// settings carry over; the copy that a reloaded scene brings destroys itself.
/// </summary>
public class AudioController : MonoBehaviour
{
    public static AudioController Instance;

    public AudioSource audioSource;         //배경음
    public AudioSource introaudioSource;    //인트로 배경음
    public AudioSource soundaudioSource;    //효과음

    // 0 the intro, 1 menu and results, 2 the game, 3 the game after the intro.
    public AudioClip[] backgroundSound;
    // [2] is the whale's cue.
    public AudioClip[] objectSound;
    public AudioClip newBest;
    public AudioClip gameoverSound;
    public AudioClip buttonSound;
    public AudioClip CancelSound;
    public AudioClip PlutoSelect;
    private Coroutine fade;
    private AudioClip fadeClip;
    private Coroutine swap;
    private AudioSource swapFrom;

    void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void Init()
    {
        // Missing keys mean on.
        soundaudioSource.enabled = Convert.ToBoolean(PlayerPrefs.GetInt("efxSound", 1));
        audioSource.enabled = Convert.ToBoolean(PlayerPrefs.GetInt("BGMSound", 1));
        BackgroundSoundCoroutine(audioSource, 1, 1f);
    }

    /// <summary>
    /// Fades source out, switches it to backgroundSound[index] and fades it in, over time seconds.
    /// Nothing changes when that clip already plays, or is already being faded in.
    /// </summary>
    public void BackgroundSoundCoroutine(AudioSource source, int index, float time)
    {
        AudioClip current = fade != null ? fadeClip : source.isPlaying ? source.clip : null;
        if (current == backgroundSound[index])
        {
            return;
        }
        // The last call wins: a fade still running gives way to it.
        if (fade != null)
        {
            StopCoroutine(fade);
        }
        fadeClip = backgroundSound[index];
        fade = StartCoroutine(BackGroundSound(source, fadeClip, time));
    }

    IEnumerator BackGroundSound(AudioSource source, AudioClip clip, float time)
    {
        // Unscaled time, so the music still changes while the game is paused.
        float start = source.volume;
        for (float t = 0; t < time / 2; t += Time.unscaledDeltaTime)
        {
            source.volume = start * (1 - t * 2 / time);
            yield return null;
        }
        source.clip = clip;
        source.Play();
        for (float t = 0; t < time / 2; t += Time.unscaledDeltaTime)
        {
            source.volume = t * 2 / time;
            yield return null;
        }
        source.volume = 1;
        fade = null;
    }

    /// <summary>
    /// Swaps which of the two sources is heard: the one that plays fades out and stops, the other
    /// starts its clip and fades in.
    /// </summary>
    public void IntroSoundSwapCoroutine(AudioSource main, AudioSource intro, int mainIndex, int introIndex, float time)
    {
        // A swap still running ends at once, so the next one starts from what it left playing.
        if (swap != null)
        {
            StopCoroutine(swap);
            swapFrom.Stop();
            main.volume = intro.volume = 1;
        }
        if (main.isPlaying)
        {
            swap = StartCoroutine(SoundSwap(main, intro, backgroundSound[introIndex], time));
        }
        else
        {
            swap = StartCoroutine(SoundSwap(intro, main, backgroundSound[mainIndex], time));
        }
    }

    IEnumerator SoundSwap(AudioSource from, AudioSource to, AudioClip clip, float time)
    {
        swapFrom = from;
        to.clip = clip;
        to.volume = 0;
        to.Play();
        for (float t = 0; t < time; t += Time.unscaledDeltaTime)
        {
            from.volume = 1 - t / time;
            to.volume = t / time;
            yield return null;
        }
        from.Stop();
        from.volume = 1;
        to.volume = 1;
        swap = null;
    }

    public void PlayAudio(AudioClip clip)
    {
        soundaudioSource.PlayOneShot(clip);
    }

    // Plays clip as the effect source's own clip, so StopAudio can cut it.
    public void PlayClipAudio(AudioClip clip)
    {
        soundaudioSource.clip = clip;
        soundaudioSource.Play();
    }

    public void StopAudio()
    {
        soundaudioSource.Stop();
    }
}
