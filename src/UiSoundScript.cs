/*
 * Plays the clip at the given index through one audio source, replacing any clip already playing.
 */
using UnityEngine;
using UnityEngine.Audio;

public class UiSoundScript : MonoBehaviour
{
    [SerializeField] AudioSource audioSource;
    public AudioClip[] audioClips;

    public void PlaySound(int id)
    {
        audioSource.clip = audioClips[id];
        audioSource.Play();
    }
}
