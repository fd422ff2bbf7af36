/*
 * Plays one-shot and looping sound effects, picking a random clip when given an array. Every sound
 * is placed at the main camera's position, whatever position the caller passes. One-shot clips go
 * through AudioSource.PlayClipAtPoint. Looped clips play on sources from a pool that only grows: a
 * source is reused once it has stopped playing, otherwise a new GameObject with an AudioSource is
 * created and added.
 */
#region

using System.Collections.Generic;
using UnityEngine;

#endregion

public class AudioManager : MonoBehaviour
{
    [Header("Player")] public AudioClip[] playerShootClips;


    public AudioClip[] playerMaleDeathClips;
    public AudioClip[] playerFemaleDeathClips;

    public AudioClip[] playerMaleTauntClips;
    public AudioClip[] playerFemaleTauntClips;

    public AudioClip[] playerMaleNiceClips;
    public AudioClip[] playerFemaleNiceClips;


    [Header("Environment")] public AudioClip helicopterAudioClip;

    public AudioClip vaultCrackClip;
    public AudioClip glassBreakClip;

    [Header("Attacks")] public AudioClip[] attackHitClips;

    public AudioClip[] attackMissClips;

    [Header("Background Music")] public AudioClip gameBackroundMusic;

    public AudioClip menuBackgroundMusic;

    public AudioClip menuSelectionClip;

    /// <summary>
    /// Sources created for looped clips; GetAvailableAudioSource hands them out again once they
    /// have stopped.
    /// </summary>
    private List<AudioSource> _audioSources = new List<AudioSource>();

    public void PlayClip(AudioClip[] audioClips, Vector3 position, float volume = 1f)
    {
        // The argument is overwritten with the camera position, so the position a caller passes
        // has no effect here or in the single-clip overload.
        position = Camera.main.transform.position;

        if (audioClips == null || audioClips.Length == 0)
            return;

        // The int overload of Random.Range excludes its upper bound, so with 3 clips the index is
        // 0, 1 or 2.
        this.PlayClip(audioClips[Random.Range(0, audioClips.Length)], position, volume);
    }

    public void PlayClip(AudioClip audioClip, Vector3 position, float volume = 1f)
    {
        position = Camera.main.transform.position;


        if (audioClip == null)
            return;

        AudioSource.PlayClipAtPoint(audioClip, position, volume);
    }

    public AudioSource PlayLoopedClip(AudioClip[] audioClips, Vector3 position, float volume = 1f)
    {
        position = Camera.main.transform.position;

        return this.PlayLoopedClip(audioClips[Random.Range(0, audioClips.Length)], position, volume);
    }

    public AudioSource PlayLoopedClip(AudioClip audioClip, Vector3 position, float volume = 1f)
    {
        position = Camera.main.transform.position;

        var audioSource = this.GetAvailableAudioSource();

        audioSource.transform.position = position;
        audioSource.clip = audioClip;
        audioSource.volume = volume;
        audioSource.loop = true;

        audioSource.Play();

        return audioSource;
    }

    private AudioSource GetAvailableAudioSource()
    {
        // A looping source keeps reporting isPlaying until it is stopped, so a source returned by
        // PlayLoopedClip is not reused while it loops.
        for (var i = 0; i < this._audioSources.Count; i++)
        {
            if (!this._audioSources[i].isPlaying)
                return this._audioSources[i];
        }

        // No stopped source was found, so a new one is created and kept in the pool; the pool is
        // never trimmed.
        var audioSourceObject = new GameObject("_audioSource");
        var audioSource = audioSourceObject.AddComponent<AudioSource>();
        this._audioSources.Add(audioSource);

        return audioSource;
    }
}
