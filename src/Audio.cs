/*
 * Keeps a static instance set in Awake that plays one-shot effects by index from a serialized clip
 * list and starts, stops or fades background music. Sound and Music preferences mute playback only
 * when saved as false, so a missing key counts as on.
 */
using System.Collections.Generic;
using UnityEngine;

public class Audio : MonoBehaviour {
    public static Audio Instance;
    [SerializeField] private List<AudioClip> _audioClips;
    public AudioSource SoundSource;
    public AudioSource MusicSource;

    void Awake() {
        Instance = this;
    }

    public void PlaySound(int clipPos, float vol = 1) {
        if (SoundSource == null) {
            return;
        }
        // A key that was never saved counts as enabled.
        if (PlayerPrefs.HasKey("Sound")
            && !Helpers.GetBool("Sound")) {
            return;
        }
        // clipPos must be a valid index into _audioClips.
        SoundSource.PlayOneShot(_audioClips[clipPos], vol);
    }

    public void PlayMusic() {
        if (MusicSource == null) {
            return;
        }
        if (PlayerPrefs.HasKey("Music")
            && !Helpers.GetBool("Music")) {
            return;
        }
        MusicSource.Play();
    }

    public void StopMusic() {
        if (MusicSource != null) {
            MusicSource.Stop();
        }
    }

    public void FadeMusic() {
        // Drives the volume from its current value to zero with a duration of 2.
        Helpers.Task(Helpers.LerpFloat(MusicSource.volume, 0, s => { MusicSource.volume = s; }, 2,
            EasingType.Linear, null), this, true);
    }
}
