/*
 * Wraps an AudioSource for AudioManager, and once the source stops playing it unregisters itself
 * and destroys its own object.
 */
using UnityEngine;

public class ValnorexSfx : MonoBehaviour
{
    public AudioSource _AudioSource;

    public void Start()
    {
        _AudioSource = GetComponent<AudioSource>();
    }

    public void Play(AudioClip clip, bool looping)
    {
        _AudioSource.clip = clip;
        _AudioSource.loop = looping;
        _AudioSource.Play();
    }

    public void Stop()
    {
        _AudioSource.Stop();
    }

    public void SetVolume(float volume)
	{
		_AudioSource.volume = volume;
	}

    void Update()
    {
        // This also applies to music sources, so a non-looping track's object is destroyed when
        // the track ends.
        if (!_AudioSource.isPlaying)
        {
            AudioManager.pAudioManager.RemoveSound(this);
            Destroy(gameObject);
        }
    }
}
